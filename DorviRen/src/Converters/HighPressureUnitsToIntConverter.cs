using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// HIGHPRESSUREUNITS to its picker index and back.
    /// </summary>
    public class HighPressureUnitsToIntConverter : EnumToIntConverter<HIGHPRESSUREUNITS>
    {
    }
}
