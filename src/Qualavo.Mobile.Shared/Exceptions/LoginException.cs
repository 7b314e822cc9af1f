/*
 * Error raised when a login attempt cannot be carried out.
 */
namespace Qualavo.Mobile.Shared.Exceptions
{
  public class LoginException : Exception
  {
    public LoginException(string message) : base(message)
    {
    }
  }
}
