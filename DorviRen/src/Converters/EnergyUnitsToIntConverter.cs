using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// ENERGYUNITS to its picker index and back.
    /// </summary>
    public class EnergyUnitsToIntConverter : EnumToIntConverter<ENERGYUNITS>
    {
    }
}
