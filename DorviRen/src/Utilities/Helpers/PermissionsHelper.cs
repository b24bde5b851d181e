using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DorviRen.Utilities.Helpers
{
    /// <summary>
    /// Checks a permission and asks the user for it when it is not yet granted.
    /// </summary>
    public static class PermissionsHelper
    {
        #region Methods
        /// <summary>
        /// Scanning for Bluetooth LE devices needs the location permission on the phone, and the
        /// GPS stamp on a reading needs the same one.
        /// </summary>
        public static Task<PermissionStatus> CheckAndRequestBluetoothPermissions()
        {
            return CheckAndRequest<Permissions.LocationWhenInUse>();
        }

        public static Task<PermissionStatus> CheckAndRequestContactsPermission()
        {
            return CheckAndRequest<Permissions.ContactsRead>();
        }

        static async Task<PermissionStatus> CheckAndRequest<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<TPermission>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<TPermission>();
            }
            return status;
        }
        #endregion
    }
}
