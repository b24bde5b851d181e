// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// A phone number of a contact.
    /// </summary>
    public class ContactPhone
    {
        public ContactPhone(string phoneNumber)
        {
            PhoneNumber = phoneNumber;
        }

        public string PhoneNumber { get; set; }
    }

    /// <summary>
    /// An e-mail address of a contact.
    /// </summary>
    public class ContactEmail
    {
        public ContactEmail(string emailAddress)
        {
            EmailAddress = emailAddress;
        }

        public string EmailAddress { get; set; }
    }

    /// <summary>
    /// A postal address of a contact, in the parts the app fills its forms with.
    /// </summary>
    public class ContactAddress
    {
        public string Street { get; set; } = "";
        public string Neighborhood { get; set; } = "";
        public string City { get; set; } = "";
        public string Region { get; set; } = "";
        public string Postcode { get; set; } = "";
        public string Country { get; set; } = "";
    }

    /// <summary>
    /// A contact of the phone's address book.
    /// </summary>
    public class Contact
    {
        public string DisplayName { get; set; } = "";
        public string CompanyName { get; set; } = "";
        public List<ContactAddress> Addresses { get; set; } = new List<ContactAddress>();
        public List<ContactEmail> Emails { get; set; } = new List<ContactEmail>();
        public List<ContactPhone> Phones { get; set; } = new List<ContactPhone>();
    }

    /// <summary>
    /// The phone's contact picker. The stand-in phone's address book has no screen: the contact
    /// "picked" is the one a host or a test sets in NextContact before the app asks.
    /// </summary>
    public static class Contacts
    {
        #region Properties
        /// <summary>
        /// The contact the next pick answers; each pick uses it up. Null means the user cancels
        /// the pick.
        /// </summary>
        public static Contact NextContact { get; set; }
        #endregion

        #region Methods
        public static Task<Contact> PickContactAsync()
        {
            Contact contact = NextContact;
            NextContact = null;
            return Task.FromResult(contact);
        }
        #endregion
    }
}
