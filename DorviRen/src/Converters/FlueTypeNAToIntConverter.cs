using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// FLUETYPENA to its selection index and back; NOTSET is no selection.
    /// </summary>
    public class FlueTypeNAToIntConverter : EnumToIntConverter<FLUETYPENA>
    {
    }
}
