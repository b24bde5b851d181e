using DorviRen.Resources.Enums;

namespace DorviRen.Converters
{
    /// <summary>
    /// LANDLORDSADDRESSTYPE to its selection index and back.
    /// </summary>
    public class LandlordAddressTypeToIntConverter : EnumToIntConverter<LANDLORDSADDRESSTYPE>
    {
    }
}
