using System.Threading.Tasks;

namespace Qualavo.Mobile.Shared.Services
{
    /// <summary>
    /// Unknown is equivalent to Denied, so a check that only tests for Denied misses it; compare
    /// against Granted to confirm access.
    /// </summary>
    public enum PermissionStatusEnum
    {
        /// <summary>
        /// The permission status is unknown, this will be the same as being "Denied".
        /// </summary>
        Unknown,
        /// <summary>
        /// The user has previously denied this permission.
        /// </summary>
        Denied,
        /// <summary>
        /// The user has granted this permission.
        /// </summary>
        Granted,
        /// <summary>
        /// The user has previously denied this permission and has set the "Do not show again" flag.
        /// </summary>
        Restricted,
        /// <summary>
        /// This permission is not supported on this platform.
        /// </summary>
        Disabled,
    }
    
    public interface IPermissionsService
    {
        Task<PermissionStatusEnum> CheckLocationInUsePermissionAsync();
        Task<PermissionStatusEnum> RequestLocationInUsePermissionAsync();
    }
}
