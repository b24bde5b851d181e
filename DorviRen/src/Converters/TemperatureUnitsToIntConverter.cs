using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// TEMPERATUREUNITS to its picker index and back.
    /// </summary>
    public class TemperatureUnitsToIntConverter : EnumToIntConverter<TEMPERATUREUNITS>
    {
    }
}
