// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Answer to a permission check or request.
    /// </summary>
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    /// <summary>
    /// Checks and requests the app's permissions. The stand-in phone grants every permission.
    /// </summary>
    public static class Permissions
    {
        #region Methods
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().CheckStatusAsync();
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().RequestAsync();
        }
        #endregion

        #region Permission kinds
        /// <summary>
        /// A permission the app can check and request.
        /// </summary>
        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync()
            {
                return Task.FromResult(PermissionStatus.Granted);
            }

            public virtual Task<PermissionStatus> RequestAsync()
            {
                return Task.FromResult(PermissionStatus.Granted);
            }
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class LocationAlways : BasePermission
        {
        }

        public class ContactsRead : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }
        #endregion
    }
}
