using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// PASSFAIL to its selection index and back.
    /// </summary>
    public class PassFailToIntConverter : EnumToIntConverter<PASSFAIL>
    {
    }
}
