namespace Qualavo.Mobile.Services;

/// <summary>
/// The app's temporary folder (under the cache folder; photos queued for upload stay in the cache folder itself).
/// </summary>
public class FileService
{
    private static string TemporaryDirectory => Path.Combine(FileSystem.CacheDirectory, "temp");

    public void ClearTemporaryDirectory()
    {
        if (Directory.Exists(TemporaryDirectory))
        {
            // Deletes recursively; the Exists check keeps a missing folder from throwing.
            Directory.Delete(TemporaryDirectory, true);
        }
    }
}
