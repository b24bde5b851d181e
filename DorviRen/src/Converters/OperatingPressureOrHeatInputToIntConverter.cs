using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// OPERATINGPRESSUREORHEATINPUT to its selection index and back; NOTSET is no selection.
    /// </summary>
    public class OperatingPressureOrHeatInputToIntConverter : EnumToIntConverter<OPERATINGPRESSUREORHEATINPUT>
    {
    }
}
