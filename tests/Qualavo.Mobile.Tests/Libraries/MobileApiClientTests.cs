/*
 * Drives QualavoMobileClient against FakeHttpHandler, which answers each request from a lambda and
 * records the request and its body. Provisioning is checked for the URL it calls, the settings and
 * customer key it reads, the API versions it takes from response headers, and the
 * ModelStateException it raises on a validation error body. The other tests build the client
 * straight from settings and check how GET queries are built and encoded, how an error status
 * fails both GET and POST, and how S3 upload slots are requested.
 */
using System.Net;
using Qualavo.Mobile.Api.Client;
using Qualavo.Mobile.Api.Contract;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Tests.Helpers;

namespace Qualavo.Mobile.Tests.Libraries;

public class MobileApiClientTests
{
    /// <summary>
    /// The provisioning answer: where the client later sends auth, mobile, tours, upload and socket
    /// traffic, plus tenant and customer key.
    /// </summary>
    private const string ProvisioningBody = """
        {"authUrl":"http://auth.test/pin","mobileBaseUrl":"http://mobile.test/api","guardToursBaseUrl":"http://tours.test",
         "s3UploadUrl":"http://s3.test/slots","webSocketUrl":"ws://mobile.test/ws","tenant":"acme","companyName":"Acme","customerKey":"ACME","flavor":"qualavo"}
        """;

    /// <summary>
    /// A provisioning request without the code ABC-D gets a 400 validation body; any other request
    /// gets the provisioning body or a session body, and every success carries both version
    /// headers.
    /// </summary>
    private static FakeHttpHandler ProvisioningServer() => new(request =>
    {
        var provision = request.RequestUri!.AbsolutePath.EndsWith("/provision");
        if (provision && !request.RequestUri.Query.Contains("provisioningCode=ABC-D"))
            return FakeHttpHandler.Json("""{"errors":{"provisioningCode":["The provisioning code is not valid."]}}""", HttpStatusCode.BadRequest);
        var response = FakeHttpHandler.Json(provision ? ProvisioningBody : """{"sessionUuid":"s-1"}""");
        response.Headers.Add("api-supported-versions", "5.0, 6.0");
        response.Headers.Add("api-deprecated-versions", "4.0");
        return response;
    });

    [Fact]
    public async Task Provisioning_reads_settings_and_versions_and_turns_an_error_body_into_a_ModelStateException()
    {
        var handler = ProvisioningServer();
        // The factory lets the client send all its traffic through the recording handler.
        var (_, info) = await QualavoMobileClient.GetAndInitializeAsync("ABC-D", "http://boot.test", null, _ => new HttpClient(handler));

        Assert.Equal("http://boot.test/provision?provisioningCode=ABC-D", handler.Requests[0].Request.RequestUri!.ToString());
        Assert.Equal("acme", info.Settings.Tenant);
        Assert.Equal("http://auth.test/pin", info.Settings.AuthUrl);
        Assert.Equal("ACME", info.CustomerKey);
        // The supported-versions header "5.0, 6.0" is split on commas with the spaces trimmed,
        // giving a set of two.
        Assert.Equal(new HashSet<string> { "5.0", "6.0" }, info.SupportedVersions);
        Assert.Equal(new HashSet<string> { "4.0" }, info.DeprecatedVersions);

        // With WRO-NG the handler returns the 400 body, which the client turns into an exception
        // whose Errors maps the field name to its messages.
        var error = await Assert.ThrowsAsync<ModelStateException>(() =>
            QualavoMobileClient.GetAndInitializeAsync("WRO-NG", "http://boot.test", null, _ => new HttpClient(handler)));
        Assert.Equal("The provisioning code is not valid.", error.Errors["provisioningCode"][0]);
    }

    [Fact]
    public async Task A_GET_request_goes_to_the_tenant_url_with_its_properties_as_query_and_the_api_version()
    {
        var handler = ProvisioningServer();
        var (client, _) = await QualavoMobileClient.GetAndInitializeAsync("ABC-D", "http://boot.test", null, _ => new HttpClient(handler));

        await client.RequestAsync<GetPostOrdersRequest, GetPostOrdersResponse>(new GetPostOrdersRequest { WorkOrderId = 123 },
            "ivr-web/post-orders", HttpMethod.Get, Qualavo.Mobile.Api.Shared.RequestParameterType.QUERY, new AuthToken { AccessToken = "tok" });

        var (request, _) = handler.Requests.Last();
        // The URL is the provisioned mobile base, then the tenant, then the path; api-version 6.0
        // comes from the supported versions, and Skip and Take appear as 0 though never set, so
        // default-valued properties are written too.
        Assert.Equal("http://mobile.test/api/acme/ivr-web/post-orders?api-version=6.0&WorkOrderId=123&Skip=0&Take=0", request.RequestUri!.ToString());
        Assert.Equal("Bearer tok", request.Headers.Authorization!.ToString());
    }

    /// <summary>
    /// Builds the client from settings with ApiVersion fixed at 6.0, skipping provisioning
    /// entirely.
    /// </summary>
    private static QualavoMobileClient Client(FakeHttpHandler handler) => new(new QualavoMobileSettings
    {
        AuthUrl = "http://auth.test/pin", MobileBaseUrl = "http://mobile.test/api", GuardToursBaseUrl = "http://tours.test",
        S3UploadUrl = "http://s3.test/slots", Tenant = "acme", ApiVersion = "6.0"
    }, null, _ => new HttpClient(handler));

    [Fact]
    public async Task Query_values_are_url_encoded_and_a_date_goes_without_quotes()
    {
        var handler = new FakeHttpHandler(_ => FakeHttpHandler.Json("{}"));

        await Client(handler).RequestAsync<object, GetPostOrdersResponse>(new { Site = "Dock A & B", From = new DateTime(2024, 5, 1, 8, 30, 0) },
            "ivr-web/post-orders", HttpMethod.Get, Qualavo.Mobile.Api.Shared.RequestParameterType.QUERY, new AuthToken { AccessToken = "tok" });

        // ParseQueryString decodes the values, so getting "Dock A & B" back shows the ampersand
        // was encoded instead of splitting the query.
        var query = System.Web.HttpUtility.ParseQueryString(handler.Requests[0].Request.RequestUri!.Query);
        Assert.Equal("Dock A & B", query["Site"]);
        // The date is written in ISO 8601 form without the quotes JSON would add.
        Assert.Equal("2024-05-01T08:30:00", query["From"]);
    }

    [Fact]
    public async Task An_error_status_fails_the_GET_and_the_POST_instead_of_coming_back_as_their_answer()
    {
        // Every request gets a 500 with a problem body.
        var client = Client(new FakeHttpHandler(_ => FakeHttpHandler.Json("""{"title":"An error occurred."}""", HttpStatusCode.InternalServerError)));
        var token = new AuthToken { AccessToken = "tok" };

        // ThrowsAnyAsync accepts any exception type, so these asserts check only that the error
        // body is not returned as a result.
        await Assert.ThrowsAnyAsync<Exception>(() => client.RequestAsync<GetPinInfoResponse>("ivr-web/pin-info", HttpMethod.Get, token));
        await Assert.ThrowsAnyAsync<Exception>(() => client.RequestAsync<GetPostOrdersRequest, GetPostOrdersResponse>(new GetPostOrdersRequest(),
            "ivr-web/post-orders", HttpMethod.Post, Qualavo.Mobile.Api.Shared.RequestParameterType.JSON, token));
    }

    [Fact]
    public async Task S3_upload_urls_are_asked_for_with_the_guards_token()
    {
        var handler = new FakeHttpHandler(_ => FakeHttpHandler.Json("""[{"bucket":"b","key":"k","url":"http://s3.test/b/k"}]"""));

        var slots = await Client(handler).S3UploadRequestAsync(new Qualavo.Mobile.Api.Client.Models.S3UploadRequest { NumFiles = 1 }, new AuthToken { AccessToken = "tok" });

        var (request, body) = handler.Requests[0];
        // The upload request is a PUT with the guard's bearer token and a camelCase JSON body; the
        // slot list from the answer is read back with its key.
        Assert.Equal(HttpMethod.Put, request.Method);
        Assert.Equal("Bearer tok", request.Headers.Authorization!.ToString());
        Assert.Contains("\"numFiles\":1", body);
        Assert.Equal("k", Assert.Single(slots).Key);
    }
}
