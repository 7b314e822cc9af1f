/*
 * An exception for when a tour does not match the expected one.
 */
namespace Qualavo.Mobile.Shared.Exceptions
{
  public class MatchExpectedTourException : Exception
  {
    public MatchExpectedTourException()
    {
    }
    public MatchExpectedTourException(string message) : base(message)
    {
    }
  }
}
