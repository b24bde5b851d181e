using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// YESNONA to its selection index and back; NOTSET is no selection.
    /// </summary>
    public class YesNoNAToIntConverter : EnumToIntConverter<YESNONA>
    {
    }
}
