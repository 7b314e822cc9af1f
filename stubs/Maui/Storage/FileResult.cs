// Stand-in for Microsoft.Maui.Essentials' FileResult: a file on this machine picked or captured by the device.
namespace Microsoft.Maui.Storage;

public class FileResult
{
    public FileResult(string fullPath, string contentType)
    {
        FullPath = fullPath;
        ContentType = contentType;
        FileName = Path.GetFileName(fullPath);
    }

    public string FullPath { get; }
    public string ContentType { get; set; }
    public string FileName { get; set; }

    public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
}
