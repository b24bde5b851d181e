using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// LENGTHUNITS to its picker index and back.
    /// </summary>
    public class LengthUnitsToIntConverter : EnumToIntConverter<LENGTHUNITS>
    {
    }
}
