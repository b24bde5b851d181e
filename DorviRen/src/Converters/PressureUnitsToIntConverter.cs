using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// PRESSUREUNITS to its picker index and back.
    /// </summary>
    public class PressureUnitsToIntConverter : EnumToIntConverter<PRESSUREUNITS>
    {
    }
}
