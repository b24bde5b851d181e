/*
 * Wraps one email address string, and ToString returns it unchanged so the object displays as the
 * address.
 */
namespace DorviRen.Models
{
    public class ContactEmail
    {
        public ContactEmail()
        {
        }

        public ContactEmail(string emailAddress)
        {
            EmailAddress = emailAddress;
        }

        public string EmailAddress { get; set; }

        public override string ToString()
        {
            return EmailAddress;
        }
    }
}
