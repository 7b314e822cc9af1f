/*
 * Captures or picks a photo as an IFileResult and loads a stored photo's bytes by file name.
 */
using System.Threading.Tasks;
using Qualavo.Mobile.Shared.Wrappers.Interfaces;

namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    public interface ICameraService
    {
        Task<IFileResult> CapturePhotoAsync();
        Task<IFileResult> SelectPhotoAsync();
        Task<byte[]> GetPhotoFromStorageAsync(string fileName);
    }
}
