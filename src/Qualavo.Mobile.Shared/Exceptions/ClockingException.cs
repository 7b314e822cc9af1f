/*
 * An exception for clocking failures, with the usual three exception constructors.
 */
namespace Qualavo.Mobile.Shared.Exceptions
{
  public class ClockingException : Exception
  {
    public ClockingException()
    {
    }

    public ClockingException(string message) : base(message)
    {
    }

    public ClockingException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
