/*
 * Sends an HTTP request through a disposable sender that callers can substitute.
 */
namespace Qualavo.Mobile.Api.Client;

public interface IQualavoHttpClient : IDisposable
{
    Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
}
