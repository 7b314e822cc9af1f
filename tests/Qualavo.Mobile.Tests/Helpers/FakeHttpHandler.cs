/*
 * Replaces the network in tests: it records each request with its body read as text, then answers
 * with whatever the test's function returns for that request. Json builds such an answer with a
 * JSON body and a chosen status.
 */
using System.Net;

namespace Qualavo.Mobile.Tests.Helpers;

/// <summary>Records every request and answers each with the response the test gives.</summary>
public class FakeHttpHandler(Func<HttpRequestMessage, HttpResponseMessage> respond) : HttpMessageHandler
{
    public List<(HttpRequestMessage Request, string? Body)> Requests { get; } = new();

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The body is read here, while the request is being handled, so the test can still inspect
        // it later. A request without content is recorded with a null body.
        var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
        Requests.Add((request, body));
        return respond(request);
    }

    public static HttpResponseMessage Json(string json, HttpStatusCode status = HttpStatusCode.OK) =>
        new(status) { Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json") };
}
