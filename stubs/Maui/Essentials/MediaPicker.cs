// Stand-in for Microsoft.Maui.Essentials' MediaPicker: the camera/gallery waits for the photo that whoever
// runs the app takes or picks through Qualavo.Stubs.Maui.DeviceState.
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Media;

public class MediaPickerOptions
{
    public string? Title { get; set; }
}

public interface IMediaPicker
{
    bool IsCaptureSupported { get; }
    Task<FileResult?> CapturePhotoAsync(MediaPickerOptions? options = null);
    Task<FileResult?> PickPhotoAsync(MediaPickerOptions? options = null);
}

public static class MediaPicker
{
    public static IMediaPicker Default { get; } = new MediaPickerImplementation();

    public static Task<FileResult?> CapturePhotoAsync(MediaPickerOptions? options = null) => Default.CapturePhotoAsync(options);

    public static Task<FileResult?> PickPhotoAsync(MediaPickerOptions? options = null) => Default.PickPhotoAsync(options);
}

class MediaPickerImplementation : IMediaPicker
{
    public bool IsCaptureSupported => true;

    public Task<FileResult?> CapturePhotoAsync(MediaPickerOptions? options = null) =>
        Qualavo.Stubs.Maui.DeviceState.RequestPhoto(Qualavo.Stubs.Maui.PhotoSource.Camera);

    public Task<FileResult?> PickPhotoAsync(MediaPickerOptions? options = null) =>
        Qualavo.Stubs.Maui.DeviceState.RequestPhoto(Qualavo.Stubs.Maui.PhotoSource.Gallery);
}
