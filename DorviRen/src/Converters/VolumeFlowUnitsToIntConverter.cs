using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// VOLUMEFLOWUNITS to its picker index and back.
    /// </summary>
    public class VolumeFlowUnitsToIntConverter : EnumToIntConverter<VOLUMEFLOWUNITS>
    {
    }
}
