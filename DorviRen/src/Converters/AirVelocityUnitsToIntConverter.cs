using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// AIR_VELOCITYUNITS to its picker index and back.
    /// </summary>
    public class AirVelocityUnitsToIntConverter : EnumToIntConverter<AIR_VELOCITYUNITS>
    {
    }
}
