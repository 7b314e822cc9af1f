/*
 * Exposes the read-only platform type, app version and build numbers, and device id; PlatformType
 * lists Android, IOs and Web.
 */
namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    public interface IPlatformInfoService
    {
        PlatformType PlatformType { get; }
        
        string VersionNumber { get; }
        
        string BuildNumber { get; }

        string DeviceId { get; }
    }

    public enum PlatformType
    {
        Android,
        IOs,
        Web
    }
}
