/*
 * Wraps one phone number string, and ToString returns it unchanged so the object displays as the
 * number.
 */
namespace DorviRen.Models

{
    public class ContactPhone
    {
        public ContactPhone()
        {
        }

        public ContactPhone(string phoneNumber)
        {
            PhoneNumber = phoneNumber;
        }

        public string PhoneNumber { get; set; }

        public override string ToString()
        {
            return PhoneNumber;
        }
    }
}
