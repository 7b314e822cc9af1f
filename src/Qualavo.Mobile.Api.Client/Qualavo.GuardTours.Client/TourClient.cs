/*
 * Calls the guard tours HTTP API for tours available on a schedule, saving a tour, and task image
 * upload URLs. HTTP error statuses do not throw; they come back as a status and message in a
 * response object. Each public method names its verb, relative path and optional body and hands
 * them to the private SendAsync. SendAsync builds the tenant URL, adds the api-version query
 * value, attaches a bearer token fetched on every call, sends any body as JSON and reads the
 * reply. The settings are read per request, so a changed BaseUrl, Tenant or ApiVersion applies
 * from the next call.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.GuardTours.Contract.GetTourTaskImageUploadUrls;
using Qualavo.GuardTours.Contract.SaveTour;

namespace Qualavo.GuardTours.Client;

public interface IGuardToursApiClientSettings
{
    string BaseUrl { get; set; }
    string Tenant { get; set; }
    string ApiVersion { get; set; }
}

public interface ITokenProvider
{
    Task<string> GetToken();
}

public interface ITourClient
{
    Task<ApiClientResponse<GetAvailableToursByScheduleResponseV2>> GetAvailableToursByScheduleAsync(GetAvailableToursByScheduleRequest request);
    Task<ApiClientResponse> SaveTourAsync(SaveTourRequestV2 request);
    Task<ApiClientResponse<GetTourTaskImageUploadUrlsResponse>> GetTourTaskImageUploadUrlsAsync(GetTourTaskImageUploadUrlsRequest request);
}

public class ApiClientResponse
{
    public bool IsSuccessful { get; set; }
    public HttpStatusCode? StatusCode { get; set; }
    public string? ReasonPhrase { get; set; }
    public string? Message { get; set; }
}

/// <summary>
/// Data stays at its default when the status is a failure or the body is blank, so check
/// IsSuccessful before using it.
/// </summary>
public class ApiClientResponse<T> : ApiClientResponse
{
    public T? Data { get; set; }
}

/// <summary>
/// The guard tours API over HTTP: {BaseUrl}/{Tenant}/tours/..., with the bearer token of the logged-in guard
/// and the api-version of the settings.
/// </summary>
public class TourClient : ITourClient
{
    private readonly IGuardToursApiClientSettings _settings;
    private readonly ITokenProvider _tokenProvider;
    private readonly HttpClient _httpClient;

    public TourClient(IGuardToursApiClientSettings settings, ITokenProvider tokenProvider, HttpClient? httpClient = null)
    {
        _settings = settings;
        _tokenProvider = tokenProvider;
        _httpClient = httpClient ?? new HttpClient();
    }

    public Task<ApiClientResponse<GetAvailableToursByScheduleResponseV2>> GetAvailableToursByScheduleAsync(GetAvailableToursByScheduleRequest request) =>
        SendAsync<GetAvailableToursByScheduleResponseV2>(HttpMethod.Get, $"tours/available?scheduleId={request.ScheduleId}", null);

    /// <summary>
    /// Awaited rather than returned directly because Task&lt;ApiClientResponse&lt;object&gt;&gt;
    /// does not convert to Task&lt;ApiClientResponse&gt;; any reply body is parsed as an untyped
    /// object.
    /// </summary>
    public async Task<ApiClientResponse> SaveTourAsync(SaveTourRequestV2 request) =>
        await SendAsync<object>(HttpMethod.Post, "tours", request);

    public Task<ApiClientResponse<GetTourTaskImageUploadUrlsResponse>> GetTourTaskImageUploadUrlsAsync(GetTourTaskImageUploadUrlsRequest request) =>
        SendAsync<GetTourTaskImageUploadUrlsResponse>(HttpMethod.Post, "tours/task-image-upload-urls", request);

    private async Task<ApiClientResponse<T>> SendAsync<T>(HttpMethod method, string relativeUrl, object? body)
    {
        // Trailing slashes of BaseUrl are trimmed so the join adds exactly one: BaseUrl "api/",
        // Tenant "t1" and "tours" give "api/t1/tours".
        var url = $"{_settings.BaseUrl.TrimEnd('/')}/{_settings.Tenant}/{relativeUrl}";
        if (!string.IsNullOrWhiteSpace(_settings.ApiVersion))
        {
            // Uses '&' when the relative path already has a query: "tours/available?scheduleId=7"
            // with version "2.0" ends in "?scheduleId=7&api-version=2.0". A blank version adds
            // nothing.
            url += (url.Contains('?') ? "&" : "?") + "api-version=" + _settings.ApiVersion;
        }

        using var request = new HttpRequestMessage(method, url);
        // A token is requested for every call, so a token renewed after a new login is used
        // without rebuilding the client.
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await _tokenProvider.GetToken());
        if (body != null)
        {
            // Only a non-null body gets JSON content, so the GET for available tours goes out with
            // no body.
            request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }

        using var response = await _httpClient.SendAsync(request);
        var content = await response.Content.ReadAsStringAsync();
        // An error status does not throw: the status and reason are copied, and on failure Message
        // holds the verb, relative path, numeric code, reason and the response body.
        var result = new ApiClientResponse<T>
        {
            IsSuccessful = response.IsSuccessStatusCode,
            StatusCode = response.StatusCode,
            ReasonPhrase = response.ReasonPhrase,
            Message = response.IsSuccessStatusCode ? null : $"{method} {relativeUrl} failed with {(int)response.StatusCode} {response.ReasonPhrase}. {content}"
        };
        // A successful reply with a blank body leaves Data at its default instead of deserializing
        // nothing.
        if (response.IsSuccessStatusCode && !string.IsNullOrWhiteSpace(content))
        {
            result.Data = JsonConvert.DeserializeObject<T>(content);
        }

        return result;
    }
}
