using System.Linq;
using System.Threading.Tasks;
using DorviRen.Models;
using Xamarin.Essentials;

namespace DorviRen.Utilities.Helpers
{
    /// <summary>
    /// Lets the user pick one of the phone's contacts to fill a company, customer or landlord.
    /// </summary>
    public static class ContactsHelper
    {
        #region Methods
        /// <summary>
        /// Null means no contact was picked (the user cancelled the phone's contact picker).
        /// </summary>
        public static async Task<DeviceContact> PickDeviceContact()
        {
            Contact contact = await Contacts.PickContactAsync();
            if (contact == null)
            {
                return null;
            }

            return new DeviceContact
            {
                DisplayName = contact.DisplayName,
                CompanyName = contact.CompanyName,
                Addresses = contact.Addresses.Select(address => new Models.ContactAddress(address.City, address.Street, address.Region, "", address.Neighborhood, address.Postcode, address.Country, "")).ToList(),
                Emails = contact.Emails.Select(email => new Models.ContactEmail(email.EmailAddress)).ToList(),
                Phones = contact.Phones.Select(phone => new Models.ContactPhone(phone.PhoneNumber)).ToList()
            };
        }
        #endregion
    }
}
