using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// FGALAYOUTFONTSIZE to its picker index and back.
    /// </summary>
    public class FGALayoutFontSizeToIntConverter : EnumToIntConverter<FGALAYOUTFONTSIZE>
    {
    }
}
