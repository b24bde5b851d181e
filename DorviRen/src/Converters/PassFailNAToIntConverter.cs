using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// PASSFAILNA to its selection index and back; NOTSET is no selection.
    /// </summary>
    public class PassFailNAToIntConverter : EnumToIntConverter<PASSFAILNA>
    {
    }
}
