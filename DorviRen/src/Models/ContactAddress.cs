/*
 * Holds the parts of a postal address as separate settable strings. They can be filled one by one
 * after the empty constructor, or all at once through the eight-argument one.
 */
namespace DorviRen.Models
{
    public class ContactAddress
    {
        public ContactAddress()
        {	
        }

        /// <summary>
        /// Arguments go to the properties by name, and their order here differs from the
        /// declaration order below. FormattedAddress is the last argument, after postcode and
        /// country.
        /// </summary>
        public ContactAddress(string city, string street, string region, string pobox, string neighborhood,
            string postcode, string country, string formattedAddress)
        {
            City = city;
            Street = street;
            Region = region;
            Pobox = pobox;
            Neighborhood = neighborhood;
            Postcode = postcode;
            Country = country;
            FormattedAddress = formattedAddress;
        }

        public string City { get; set; }
        public string Street { get; set; }
        public string Region { get; set; }
        public string Pobox { get; set; }
        public string Neighborhood { get; set; }
        public string FormattedAddress { get; set; }
        public string Postcode { get; set; }
        public string Country { get; set; }

        /// <summary>
        /// Returns FormattedAddress alone and does not join the separate parts, so an unset
        /// FormattedAddress gives null.
        /// </summary>
        public override string ToString()
        {
            return FormattedAddress;
        }
    }
}
