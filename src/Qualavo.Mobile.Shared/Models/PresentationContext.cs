/*
 * Pairs a model with a presentation mode; both are set only in the constructor and exposed
 * read-only.
 */
namespace Qualavo.Mobile.Shared.Models;

public class PresentationContext<T>
{
    private T _model;
    private PresentationMode _mode;

    public PresentationContext(T model, PresentationMode mode)
    {
        _model = model;
        _mode = mode;
    }

    public T Model => _model;

    public PresentationMode Mode => _mode;
}
