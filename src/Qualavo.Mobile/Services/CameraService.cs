using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Maui.Graphics.Platform;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Shared.Wrappers.Interfaces;
using Qualavo.Mobile.Utils;
using Qualavo.Mobile.Utils.Enums;
using Qualavo.Mobile.Wrappers;
using IImage = Microsoft.Maui.Graphics.IImage;

namespace Qualavo.Mobile.Services;

/// <summary>
/// Captured or picked photos are downsized, rotated upright and saved as new files in the app's
/// cache directory.
/// </summary>
public class CameraService(ImageUtils imageUtils) : ICameraService
{
    private readonly ImageUtils _imageUtils = imageUtils;

    /// <summary>
    /// Returns null when the device cannot capture or no photo comes back, so callers must handle
    /// null.
    /// </summary>
    public async Task<IFileResult?> CapturePhotoAsync()
    {
        // Check if capturing photos is supported on the current platform
        if (!MediaPicker.Default.IsCaptureSupported)
        {
            return null;
        }

        // Capture a photo using the device's camera
        var photo = await MediaPicker.CapturePhotoAsync();
        if (photo == null)
        {
            return null;
        }

        // Stream to read the captured photo
        await using var stream = await photo.OpenReadAsync();

        // Rotate and resize the image
        IImage? rotated = ResizeAndRotateImage(stream);

        // Generate a unique file name in the app's cache directory with a safe name
        var fileName = $"{Guid.NewGuid()}.jpg";
        // A GUID name means captures never overwrite each other.
        var localPath = Path.Combine(FileSystem.CacheDirectory, fileName);

        // Save the rotated image to the app's cache directory (local private directory)
        File.WriteAllBytes(localPath, rotated.AsBytes());

        // Return a FileResult with the path to the saved image in the app's cache directory
        return new FileResultWrapper(new FileResult(localPath, photo.ContentType));
    }

    /// <summary>
    /// fileName is relative to the cache directory, the same place the capture and pick methods
    /// write.
    /// </summary>
    public async Task<byte[]> GetPhotoFromStorageAsync(string fileName)
    {
        string path = Path.Combine(FileSystem.CacheDirectory, fileName);
        return await File.ReadAllBytesAsync(path);
    }

    public async Task<IFileResult?> SelectPhotoAsync()
    {
        // Taking a photo from device gallery is supported on all platforms
        var photo = await MediaPicker.PickPhotoAsync();
        if (photo == null)
        {
            return null;
        }

        // Open the selected photo
        await using Stream stream = await photo.OpenReadAsync();

        // Rotate and resize the image
        IImage? rotated = ResizeAndRotateImage(stream);

        // Generate a name to save the photo to device
        var fileName = $"{DateTime.Now:yyyyMMdd_HHmmss}.jpg";
        // The name has one-second resolution, so two picks within the same second get the same
        // path and the second write overwrites the first.
        var localPath = Path.Combine(FileSystem.CacheDirectory, fileName);

        // Save the rotated image to the device's local storage (app's cache directory)
        File.WriteAllBytes(localPath, rotated.AsBytes());

        // Return a FileResult with the path to the saved image in the app's cache directory
        return new FileResultWrapper(new FileResult(localPath, photo.ContentType));
    }

    /// <summary>
    /// EXIF orientation is read first; the stream is then rewound, or the image decoder would start
    /// where the EXIF reader stopped.
    /// </summary>
    private IImage? ResizeAndRotateImage(Stream stream)
    {
        // Get the EXIF orientation of the image
        ExifOrientation orientation = _imageUtils.GetExifOrientation(stream);
        stream.Position = 0;

        // Seek back to the beginning of the stream and use Platform.PlatformImage to rotate the image based on the corresponding EXIF orientation value and resize it
        var image = PlatformImage.FromStream(stream)?.Downsize(1000, true);

        // Rotate the image
        return _imageUtils.RotateImage(image, orientation);
    }
}
