using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// ENABLEDISABLE2 to its picker index and back.
    /// </summary>
    public class EnableDisable2ToIntConverter : EnumToIntConverter<ENABLEDISABLE2>
    {
    }
}
