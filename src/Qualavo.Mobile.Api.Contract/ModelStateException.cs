/*
 * Exception that carries validation errors keyed by field name.
 */
namespace Qualavo.Mobile.Api.Contract;

public class ModelStateException : Exception
{
    /// <summary>
    /// With this constructor, Errors stays null.
    /// </summary>
    public ModelStateException()
    {
    }

    /// <summary>
    /// Wraps one field and one message; for example, ("Pin", "Invalid") becomes a dictionary with
    /// key Pin mapped to ["Invalid"].
    /// </summary>
    public ModelStateException(string fieldName, string errorMessage)
    {
        Dictionary<string, string[]> errors = new Dictionary<string, string[]>();
        errors.Add(fieldName, new[] { errorMessage });
        Errors = errors;
    }

    public ModelStateException(Dictionary<string, string[]> errors)
    {
        Errors = errors;
    }

    public Dictionary<string, string[]> Errors { get; private set; }
}
