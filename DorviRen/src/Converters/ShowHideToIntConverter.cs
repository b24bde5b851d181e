using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// SHOWHIDE to its picker index and back.
    /// </summary>
    public class ShowHideToIntConverter : EnumToIntConverter<SHOWHIDE>
    {
    }
}
