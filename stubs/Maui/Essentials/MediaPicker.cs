// Stand-in for Microsoft.Maui.Essentials' MediaPicker: the camera/gallery waits for the photo that whoever
// runs the app takes or picks through Qualavo.Stubs.Maui.DeviceState.
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Media;

public interface IMediaPicker
{
    bool IsCaptureSupported { get; }
    Task<FileResult?> CapturePhotoAsync();
    Task<FileResult?> PickPhotoAsync();
}

public static class MediaPicker
{
    public static IMediaPicker Default { get; } = new MediaPickerImplementation();

    public static Task<FileResult?> CapturePhotoAsync() => Default.CapturePhotoAsync();

    public static Task<FileResult?> PickPhotoAsync() => Default.PickPhotoAsync();
}

class MediaPickerImplementation : IMediaPicker
{
    public bool IsCaptureSupported => true;

    public Task<FileResult?> CapturePhotoAsync() =>
        Qualavo.Stubs.Maui.DeviceState.RequestPhoto(Qualavo.Stubs.Maui.PhotoSource.Camera);

    public Task<FileResult?> PickPhotoAsync() =>
        Qualavo.Stubs.Maui.DeviceState.RequestPhoto(Qualavo.Stubs.Maui.PhotoSource.Gallery);
}
