using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// REPORTSAVEASTYPE to its picker index and back.
    /// </summary>
    public class ReportSaveAsTypeToIntConverter : EnumToIntConverter<REPORTSAVEASTYPE>
    {
    }
}
