using Qualavo.Mobile.Services;

namespace Qualavo.Mobile.Shared.ViewModels;

/// <summary>
/// Base of the pages that run a tour: the busy state (from <see cref="Qualavo.Mobile.BaseViewModel"/>), the tour in hand
/// and the <see cref="FileService"/> of the temporary files it leaves behind, which the page clears in its <c>Dispose(bool)</c>.
/// </summary>
public class TourRouteCharactersViewModel : Qualavo.Mobile.BaseViewModel, IDisposable
{
    protected Guid? TourId { get; set; }

    protected FileService FileService { get; } = new();

    /// <summary>
    /// Clears only TourId. FileService is left untouched here, so derived classes clean up their
    /// own files.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            TourId = null;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
