/*
 * An exception for connectivity failures. It carries a default message about retrieving login
 * info, or a message the caller supplies.
 */
using System;

namespace Qualavo.Mobile.Shared.Exceptions
{
  public class ConnectivityException : Exception
  {
    /// <summary>
    /// The parameterless form always uses this fixed user-facing text instead of the framework's
    /// generic message.
    /// </summary>
    public ConnectivityException() : base("There was an error retrieving your log in info. Check your internet connection and try again.")
    {
    }

    public ConnectivityException(string message) : base(message)
    {
    }

    public ConnectivityException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }

}
