/*
 * Passes requests straight to a wrapped HttpClient, created when none is given, and on Dispose
 * disposes that client, including one that was supplied.
 */
namespace Qualavo.Mobile.Api.Client;

public class QualavoHttpClient : IQualavoHttpClient
{
    private readonly HttpClient _httpClient;

    public QualavoHttpClient(HttpClient httpClient = null)
    {
        _httpClient = httpClient ?? new HttpClient();
    }

    public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request) => _httpClient.SendAsync(request);

    public void Dispose()
    {
        _httpClient.Dispose();
    }
}
