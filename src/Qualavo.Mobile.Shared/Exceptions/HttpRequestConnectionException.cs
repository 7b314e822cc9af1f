/*
 * An exception for HTTP connection failures; it needs a message.
 */
namespace Qualavo.Mobile.Shared.Exceptions
{
  public class HttpRequestConnectionException : Exception
  {
    public HttpRequestConnectionException(string message) : base(message) { }
  }

}
