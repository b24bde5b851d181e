using System.Threading.Tasks;
using DorviRen.Models;

namespace DorviRen.Utilities.Helpers
{
    /// <summary>
    /// Lets the user pick one of the phone's contacts to fill a company, customer or landlord.
    /// </summary>
    public static class ContactsHelper
    {
        #region Methods
        /// <summary>
        /// Null means no contact was picked. The phone part this build runs on offers no contact
        /// picker, so no contact can be picked and the callers say so.
        /// </summary>
        public static Task<DeviceContact> PickDeviceContact()
        {
            return Task.FromResult<DeviceContact>(null);
        }
        #endregion
    }
}
