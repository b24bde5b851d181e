using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// INITIALSTARTPAGE to its picker index and back.
    /// </summary>
    public class InitialStartPageToIntConverter : EnumToIntConverter<INITIALSTARTPAGE>
    {
    }
}
