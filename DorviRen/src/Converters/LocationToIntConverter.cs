using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// LOCATION to its picker index and back.
    /// </summary>
    public class LocationToIntConverter : EnumToIntConverter<LOCATION>
    {
    }
}
