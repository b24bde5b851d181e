using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// VIBRATION_VELOCITYUNITS to its picker index and back.
    /// </summary>
    public class VibrationVelocityUnitsToIntConverter : EnumToIntConverter<VIBRATION_VELOCITYUNITS>
    {
    }
}
