using System.Net;
using Qualavo.Mobile.Api.Client;
using Qualavo.Mobile.Api.Contract;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Tests.Helpers;

namespace Qualavo.Mobile.Tests.Libraries;

public class MobileApiClientTests
{
    private const string ProvisioningBody = """
        {"authUrl":"http://auth.test/pin","mobileBaseUrl":"http://mobile.test/api","guardToursBaseUrl":"http://tours.test",
         "s3UploadUrl":"http://s3.test/slots","webSocketUrl":"ws://mobile.test/ws","tenant":"acme","companyName":"Acme","customerKey":"ACME","flavor":"qualavo"}
        """;

    private static FakeHttpHandler ProvisioningServer() => new(request =>
    {
        if (!request.RequestUri!.Query.Contains("provisioningCode=ABC-D"))
            return FakeHttpHandler.Json("""{"errors":{"provisioningCode":["The provisioning code is not valid."]}}""", HttpStatusCode.BadRequest);
        var response = FakeHttpHandler.Json(request.RequestUri.AbsolutePath.EndsWith("/provision") ? ProvisioningBody : """{"sessionUuid":"s-1"}""");
        response.Headers.Add("api-supported-versions", "5.0, 6.0");
        response.Headers.Add("api-deprecated-versions", "4.0");
        return response;
    });

    [Fact]
    public async Task Provisioning_reads_settings_and_versions_and_turns_an_error_body_into_a_ModelStateException()
    {
        var handler = ProvisioningServer();
        var (_, info) = await QualavoMobileClient.GetAndInitializeAsync("ABC-D", "http://boot.test", null, _ => new HttpClient(handler));

        Assert.Equal("http://boot.test/provision?provisioningCode=ABC-D", handler.Requests[0].Request.RequestUri!.ToString());
        Assert.Equal("acme", info.Settings.Tenant);
        Assert.Equal("http://auth.test/pin", info.Settings.AuthUrl);
        Assert.Equal("ACME", info.CustomerKey);
        Assert.Equal(new HashSet<string> { "5.0", "6.0" }, info.SupportedVersions);
        Assert.Equal(new HashSet<string> { "4.0" }, info.DeprecatedVersions);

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
        Assert.Equal("http://mobile.test/api/acme/ivr-web/post-orders?api-version=6.0&WorkOrderId=123&Skip=0&Take=0", request.RequestUri!.ToString());
        Assert.Equal("Bearer tok", request.Headers.Authorization!.ToString());
    }
}
