/*
 * Adapts a MAUI FileResult to the shared IFileResult interface, passing the path, the name and
 * stream opening straight through to the wrapped object.
 */
using Microsoft.Maui.Storage;
using Qualavo.Mobile.Shared.Wrappers.Interfaces;

namespace Qualavo.Mobile.Wrappers;

public class FileResultWrapper : IFileResult {
    private readonly FileResult _fileResult;

    public FileResultWrapper(FileResult fileResult) {
        _fileResult = fileResult;
    }

    public string FullPath => _fileResult.FullPath;
    public string FileName => _fileResult.FileName;

    public Task<Stream> OpenReadAsync() {
        return _fileResult.OpenReadAsync();
    }
}
