/*
 * An exception for when no geolocation value is available.
 */
namespace Qualavo.Mobile.Shared.Exceptions
{
  public class GeolocationNullException : Exception
  {
    public GeolocationNullException()
    {
    }

    public GeolocationNullException(string message) : base(message)
    {
    }
  }
}
