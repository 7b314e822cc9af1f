/*
 * Exposes a file's full path and name, plus an asynchronous read stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace Qualavo.Mobile.Shared.Wrappers.Interfaces
{
    public interface IFileResult
    {
        string FullPath { get; }
        Task<Stream> OpenReadAsync();
        string FileName { get; }
        
    }
}
