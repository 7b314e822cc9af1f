/*
 * A general mobile client exception, with a generic default message when none is given.
 */
namespace Qualavo.Mobile.Shared.Exceptions
{
  public class MobileClientException : Exception
  {
    /// <summary>
    /// Gives a readable fallback text when the cause is not known.
    /// </summary>
    public MobileClientException() : base("An unknown error has occurred.")
    {
    }

    public MobileClientException(string message) : base(message)
    {
    }

    public MobileClientException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
