/*
 * An exception for a failed data sync. It can carry the HTTP status code and reason phrase taken
 * from an API client response.
 */
using Qualavo.GuardTours.Client;
using System.Net;

namespace Qualavo.Mobile.Shared.Exceptions
{
  public class DataSyncException : Exception
  {
    public HttpStatusCode? StatusCode { get; set; }
    public string FailureReason { get; set; }

    public DataSyncException()
    {
    }

    public DataSyncException(string message) : base(message)
    {
    }

    public DataSyncException(string message, Exception innerException) : base(message, innerException)
    {
    }

    /// <summary>
    /// Uses the response message as the exception message, then copies the status code and reason
    /// phrase so callers can inspect why the sync failed.
    /// </summary>
    public DataSyncException(ApiClientResponse apiResponse) : base(apiResponse.Message)
    {
      StatusCode = apiResponse.StatusCode;
      FailureReason = apiResponse.ReasonPhrase;
    }
  }
}
