/*
 * An exception for failures while listening for geolocation updates, with an optional message and
 * inner exception.
 */
namespace Qualavo.Mobile.Shared.Exceptions
{
  public class GeolocationListeningException : Exception
  {
    public GeolocationListeningException()
    {
    }

    public GeolocationListeningException(string message) : base(message)
    {
    }

    public GeolocationListeningException(string message, Exception ex) : base(message, ex)
    {
    }
  }
}
