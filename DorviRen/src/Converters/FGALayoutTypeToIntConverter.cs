using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// FGALAYOUTTYPE to its picker index and back.
    /// </summary>
    public class FGALayoutTypeToIntConverter : EnumToIntConverter<FGALAYOUTTYPE>
    {
    }
}
