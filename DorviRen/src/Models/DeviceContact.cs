using System.Collections.Generic;

namespace DorviRen.Models
{
    /// <summary>
    /// A contact picked from the phone: its name, company, and postal addresses, e-mails and
    /// phone numbers, each list empty rather than null.
    /// </summary>
    public class DeviceContact
    {
        public string DisplayName { get; set; } = "";
        public string CompanyName { get; set; } = "";
        public IList<ContactAddress> Addresses { get; set; } = new List<ContactAddress>();
        public IList<ContactEmail> Emails { get; set; } = new List<ContactEmail>();
        public IList<ContactPhone> Phones { get; set; } = new List<ContactPhone>();
    }
}
