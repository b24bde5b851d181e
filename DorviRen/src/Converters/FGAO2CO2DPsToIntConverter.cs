using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// FGAO2CO2DPS to its picker index and back.
    /// </summary>
    public class FGAO2CO2DPsToIntConverter : EnumToIntConverter<FGAO2CO2DPS>
    {
    }
}
