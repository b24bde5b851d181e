using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// YESNO to its selection index and back.
    /// </summary>
    public class YesNoToIntConverter : EnumToIntConverter<YESNO>
    {
    }
}
