using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// ENABLEDISABLE to its picker index and back.
    /// </summary>
    public class EnableDisableToIntConverter : EnumToIntConverter<ENABLEDISABLE>
    {
    }
}
