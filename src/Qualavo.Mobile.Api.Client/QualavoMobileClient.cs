/*
 * Talks to a tenant-scoped mobile REST API through one shared HttpClient. The static
 * GetAndInitializeAsync exchanges a provisioning code for endpoint settings and the server's
 * supported API versions, then builds a client from those settings. The constructor validates the
 * settings and creates the HttpClient once, through an optional builder that is given the tenant
 * base URL. The generic request methods add api-version to the URL and prefix MobileBaseUrl/Tenant
 * when the HttpClient has no BaseAddress. They set a bearer token from the caller's AuthToken and,
 * where they return a value, deserialize the JSON reply. Request objects are sent as JSON or
 * flattened into query parameters, chosen by RequestParameterType.
 */
using Newtonsoft.Json;
using Qualavo.Mobile.Api.Contract;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Api.Contract.Provisioning;
using Qualavo.Mobile.Api.Client.Models;
using Qualavo.Mobile.Api.Versioning;
using System.Net.Http.Json;
using Qualavo.Mobile.Api.Shared;

namespace Qualavo.Mobile.Api.Client;

public class QualavoMobileClient : IQualavoMobileClient, IDisposable
{
    private const string ApiSupportedVersionsHeader = "api-supported-versions";
    private const string ApiDeprecatedVersionsHeader = "api-deprecated-versions";
    private QualavoMobileSettings _settings;
    /// <summary>
    /// Serialized to JSON and sent as the device-metadata header when not null.
    /// </summary>
    private readonly object _metadata;
    /// <summary>
    /// Owned by this instance and disposed in Dispose; it comes from the builder or is a plain
    /// HttpClient.
    /// </summary>
    private HttpClient? _restClient;
    /// <summary>
    /// Set only after settings pass validation, so a second InitializeWithSettings call throws
    /// instead of replacing the HttpClient.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// Receives MobileBaseUrl without its trailing slash plus "/" plus Tenant, e.g. "base/" and
    /// "t1" give "base/t1". When null, the HttpClient has no BaseAddress and each request method
    /// builds the absolute URL itself.
    /// </summary>
    private readonly Func<string, HttpClient>? _restClientBuilder;

    public QualavoMobileClient(QualavoMobileSettings settings, object metadata, Func<string, HttpClient>? restClientBuilder = null)
    {
        _restClientBuilder = restClientBuilder;
        _metadata = metadata;

        InitializeWithSettings(settings);
    }

    private void InitializeWithSettings(QualavoMobileSettings settings)
    {
        if (_initialized)
            throw new Exception("QualavoMobileClient has already been initialized and cannot be initialized twice.");

        // GuardToursBaseUrl and S3UploadUrl are required even though only S3UploadUrl is used
        // here; ApiVersion and WebSocketUrl may be blank.
        if (string.IsNullOrWhiteSpace(settings.MobileBaseUrl) || string.IsNullOrWhiteSpace(settings.Tenant) ||
            string.IsNullOrWhiteSpace(settings.AuthUrl) || string.IsNullOrWhiteSpace(settings.S3UploadUrl) || string.IsNullOrWhiteSpace(settings.GuardToursBaseUrl))
            throw new Exception("MobileBaseUrl, Tenant, AuthUrl, S3UploadUrl and GuardToursBaseUrl settings are required");

        _settings = settings;
        _restClient = _restClientBuilder?.Invoke(_settings.MobileBaseUrl.TrimEnd('/') + "/" + _settings.Tenant) ?? new HttpClient();
        _initialized = true;
    }

    /// <summary>
    /// Bootstraps a client. It calls the provision endpoint with a throwaway HttpClient, reads the
    /// endpoint settings and the version headers, then builds a QualavoMobileClient with the same
    /// metadata and builder. The returned ProvisioningInfoResponse carries the settings and the
    /// version sets.
    /// </summary>
    public static async Task<(QualavoMobileClient, ProvisioningInfoResponse)> GetAndInitializeAsync(
        string provisioningCode,
        string apiBaseUrl,
        object metadata,
        Func<string, HttpClient>? restClientBuilder = null)
    {
        // This HttpClient is disposed when the method returns; the client built at the end creates
        // its own through the builder.
        using var httpClient = (restClientBuilder ?? ((s) => new HttpClient() { BaseAddress = new Uri(s) }))(apiBaseUrl);

        if (metadata != null)
        {
            httpClient.DefaultRequestHeaders.Add("device-metadata", JsonConvert.SerializeObject(metadata));
        }

        // The URL is absolute, built from apiBaseUrl, so it does not depend on the BaseAddress the
        // builder sets.
        var response = await httpClient.GetAsync($"{apiBaseUrl}/provision?provisioningCode={provisioningCode}");

        if (!response.IsSuccessStatusCode)
        {
            if (response.Content != null)
            {
                // On failure the body is read as model-state validation errors; if any are
                // present, the first entry's first message is raised as a ModelStateException for
                // provisioningCode.
                var modelStateResponse = await response.Content.ReadFromJsonAsync<ModelStateResponse>();
                var modelStateError = modelStateResponse?.Errors;
                if (modelStateError?.Count > 0)
                {
                    throw new ModelStateException(nameof(provisioningCode),
                        modelStateError.FirstOrDefault().Value.FirstOrDefault());
                }

                throw new Exception($"Failed to get provisioning info. {response.Content}");
            }

            throw new Exception("Failed to get provisioning info.");
        }

        var result = await response.Content.ReadFromJsonAsync<GetProvisioningInfoResponse>();

        if (result == null)
        {
            throw new Exception(
                $"Failed to parse provisioning info from content {response.Content}");
        }

        // A response without a supported-versions header is rejected. A missing deprecated header
        // just yields an empty set.
        var versionHeaders = GetVersionInfo(response.Headers, ApiSupportedVersionsHeader);
        if (versionHeaders == null || versionHeaders.Count == 0)
        {
            throw new Exception("Failed to get version info.");
        }

        var deprecatedVersionHeaders = GetVersionInfo(response.Headers, ApiDeprecatedVersionsHeader);

        var settings = new QualavoMobileSettings
        {
            AuthUrl = result.AuthUrl,
            MobileBaseUrl = result.MobileBaseUrl,
            GuardToursBaseUrl = result.GuardToursBaseUrl,
            S3UploadUrl = result.S3UploadUrl,
            WebSocketUrl = result.WebSocketUrl,
            Tenant = result.Tenant,
            ApiVersion = QualavoMobileApiVersion.MobileAppVersion.ToString(),
        };
        // The constructor re-validates these server-supplied settings and throws if any required
        // URL or the tenant is blank.
        var client = new QualavoMobileClient(settings, metadata, restClientBuilder);
        return (client, new ProvisioningInfoResponse
        {
            CompanyName = result.CompanyName,
            Domain = result.Domain,
            CustomerKey = result.CustomerKey,
            LogoUrl = result.LogoUrl,
            Settings = settings,
            Flavor = result.Flavor,
            SupportedVersions = versionHeaders,
            DeprecatedVersions = deprecatedVersionHeaders
        });
    }

    /// <summary>
    /// Collects the comma-separated values of the named header, matched case-insensitively, as a
    /// trimmed set. Only the first value of each matching header is split; e.g. "1.0, 2.0" yields
    /// {"1.0", "2.0"}. It returns an empty set when the header is absent.
    /// </summary>
    private static HashSet<string> GetVersionInfo(System.Net.Http.Headers.HttpResponseHeaders headers, string headerName)
    {
        return headers.Where(h =>
            h.Key != null && h.Key.Equals(headerName, StringComparison.OrdinalIgnoreCase) &&
            h.Value.First() != null).SelectMany(x => x.Value.First()?.Split(",")).Select(x => x.Trim()).ToHashSet();
    }

    /// <summary>
    /// Posts the PIN request to AuthUrl. Because AuthUrl is absolute, it is used as-is even when
    /// the HttpClient has a BaseAddress.
    /// </summary>
    public async Task<AuthToken?> AuthorizeAsync(VerifyPinAuthenticationRequest requestData)
    {
        AssertInitialized();

        using var request = new HttpRequestMessage(HttpMethod.Post, _settings.AuthUrl);
        if (_metadata != null)
        {
            request.Headers.Add("device-metadata", JsonConvert.SerializeObject(_metadata));
        }

        request.Headers.Add("Accept", "application/json");

        // The request is round-tripped through Newtonsoft into a property dictionary; the body is
        // omitted if that dictionary is empty.
        var values = GetParameters(requestData, RequestParameterType.JSON);
        if (values != null && values.Any())
        {
            request.Content = JsonContent.Create(values, values.GetType());
        }

        using var response = await _restClient!.SendAsync(request);
        // The status code is not checked; whatever JSON body comes back is read as an AuthToken.
        return await response.Content.ReadFromJsonAsync<AuthToken>();
    }

    public async Task<S3UploadResponse> S3UploadRequestAsync(S3UploadRequest requestData, AuthToken? authToken)
    {
        AssertInitialized();

        using var request = new HttpRequestMessage(HttpMethod.Put, _settings.S3UploadUrl);
        if (_metadata != null)
        {
            request.Headers.Add("device-metadata", JsonConvert.SerializeObject(_metadata));
        }

        // Unlike the generic methods, the bearer token goes on this request message rather than on
        // the HttpClient's default headers.
        request.Headers.Add("Authorization", "Bearer " + authToken.AccessToken);
        request.Content = JsonContent.Create(requestData);

        using var response = await _restClient!.SendAsync(request);
        return await response.Content.ReadFromJsonAsync<S3UploadResponse>();
    }

    /// <summary>
    /// POST sends requestData as a JSON body and ignores requestParameterType. Every other verb
    /// flattens requestData into query-string parameters, even when JSON is chosen.
    /// </summary>
    public async Task<TResponse> RequestAsync<TRequest, TResponse>(TRequest requestData, string relativeUrl, HttpMethod method, RequestParameterType requestParameterType, AuthToken authToken) where TRequest : class where TResponse : class
    {
        if (method == HttpMethod.Post)
        {
            return await PostAsync<TRequest, TResponse>(
                relativeUrl, authToken, requestData);
        }

        var parameters = GetParameters(requestData, requestParameterType);
        return await RequestAsync<TResponse>(relativeUrl, method, authToken, parameters);
    }

    /// <summary>
    /// Posts requestData as JSON and reads no response body; a non-success status throws.
    /// </summary>
    public async Task PostAsync<TRequest>(TRequest requestData, string relativeUrl, AuthToken authToken) where TRequest : class
    {
        AssertInitialized();

        // The URL is made absolute first and api-version is appended after, so any query already
        // in relativeUrl stays ahead of it.
        if (_restClient.BaseAddress == null)
        {
            relativeUrl = $"{_settings.MobileBaseUrl.TrimEnd('/')}/{_settings.Tenant}/{relativeUrl}";
        }

        if (!string.IsNullOrWhiteSpace(_settings.ApiVersion))
        {
            // The separator is '&' if the URL already has a query, otherwise '?'. For example,
            // "a?x=1" with version "2" becomes "a?x=1&api-version=2".
            relativeUrl = string.Join(((relativeUrl?.Contains('?')) ?? false ? '&' : '?'), relativeUrl,
                "api-version=" + _settings.ApiVersion);
        }

        // The token is set on the shared HttpClient's default headers, so it applies to every
        // later request through this instance until it is replaced.
        _restClient.DefaultRequestHeaders.Authorization =
            new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.AccessToken);

        using var response = await _restClient.PostAsJsonAsync(relativeUrl, requestData);
        if (!response.IsSuccessStatusCode)
        {
            throw new Exception($"Failed to post data to {relativeUrl} with status code {response.StatusCode}. {response.ReasonPhrase}");
        }
    }

    /// <summary>
    /// Sends with no parameters beyond api-version.
    /// </summary>
    public async Task<TResponse> RequestAsync<TResponse>(string relativeUrl, HttpMethod method, AuthToken authToken) where TResponse : class => await RequestAsync<TResponse>(relativeUrl, method, authToken, null);

    /// <summary>
    /// QUERY uses the flattening rules in GetQueryParameters. JSON round-trips requestData into a
    /// plain property dictionary. Any other value throws NotImplementedException.
    /// </summary>
    private IEnumerable<KeyValuePair<string, object>> GetParameters<TRequest>(TRequest requestData, RequestParameterType requestParameterType)
            where TRequest : class
    {
        return requestParameterType switch
        {
            RequestParameterType.QUERY => GetQueryParameters(requestData),
            RequestParameterType.JSON => JsonConvert.DeserializeObject<Dictionary<string, object>>(
                       JsonConvert.SerializeObject(requestData)),
            _ => throw new NotImplementedException(),
        };
    }

    /// <summary>
    /// Builds the URL in a fixed order: api-version first, then the parameters, and last the base
    /// prefix if needed. A non-success status throws; otherwise the body is deserialized with
    /// Newtonsoft.
    /// </summary>
    private async Task<T> RequestAsync<T>(string relativeUrl, HttpMethod method, AuthToken authToken, IEnumerable<KeyValuePair<string, object>>? parameters) where T : class
    {
        AssertInitialized();

        T? responseValue = default(T);


        if (!string.IsNullOrWhiteSpace(_settings.ApiVersion))
        {
            relativeUrl = string.Join(((relativeUrl?.Contains('?')) ?? false ? '&' : '?'), relativeUrl,
                "api-version=" + _settings.ApiVersion);
        }

        if (parameters?.Any() == true)
        {
            // Values are URI-escaped but keys are not. A null value formats as empty, so {a=null}
            // gives "a=". With version "2" and {id=5}, "x" becomes "x?api-version=2&id=5".
            relativeUrl = string.Join(((relativeUrl?.Contains('?')) ?? false ? '&' : '?'), relativeUrl,
                string.Join("&", parameters.Select(d => $"{d.Key}={Uri.EscapeDataString($"{d.Value}")}")));
        }

        if (_restClient.BaseAddress == null)
        {
            relativeUrl = $"{_settings.MobileBaseUrl.TrimEnd('/')}/{_settings.Tenant}/{relativeUrl}";
        }

        // The message is disposed in the finally block so it is released even when SendAsync or
        // the status check throws.
        var request = new HttpRequestMessage(method, relativeUrl);
        try
        {
            if (_metadata != null)
            {
                request.Headers.Add("device-metadata", JsonConvert.SerializeObject(_metadata));
            }

            _restClient.DefaultRequestHeaders.Authorization =
                new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.AccessToken);

            using var response = await _restClient.SendAsync(request);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception($"Failed to request {relativeUrl} with status code {response.StatusCode}. {response.ReasonPhrase}");
            }

            var responseBody = await response.Content.ReadAsStringAsync();
            responseValue = JsonConvert.DeserializeObject<T>(responseBody);
        }
        finally
        {
            request.Dispose();
        }

        return responseValue;
    }

    /// <summary>
    /// Same URL and token handling as the public PostAsync, but this one also deserializes the
    /// reply body as U with Newtonsoft.
    /// </summary>
    private async Task<U> PostAsync<T, U>(string relativeUrl, AuthToken authToken, T requestValue) where T : class where U : class
    {
        AssertInitialized();

        if (_restClient.BaseAddress == null)
        {
            relativeUrl = $"{_settings.MobileBaseUrl.TrimEnd('/')}/{_settings.Tenant}/{relativeUrl}";
        }

        if (!string.IsNullOrWhiteSpace(_settings.ApiVersion))
        {
            relativeUrl = string.Join(((relativeUrl?.Contains('?')) ?? false ? '&' : '?'), relativeUrl,
                        "api-version=" + _settings.ApiVersion);
        }

        _restClient.DefaultRequestHeaders.Authorization =
            new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.AccessToken);

        using var response = await _restClient.PostAsJsonAsync(relativeUrl, requestValue);
        if (!response.IsSuccessStatusCode)
        {
            throw new Exception($"Failed to post data to {relativeUrl} with status code {response.StatusCode}. {response.ReasonPhrase}");
        }

        var responseBody = await response.Content.ReadAsStringAsync();

        return JsonConvert.DeserializeObject<U>(responseBody);
    }

    /// <summary>
    /// Flattens requestData into key/value pairs. Array elements become repeated keys, so tags [a,
    /// b] gives tags=a&amp;tags=b. Nulls are kept as null, strings pass through unchanged, and
    /// other values become JSON text, e.g. true becomes "true" and 5 becomes "5".
    /// </summary>
    private IEnumerable<KeyValuePair<string, object>> GetQueryParameters<T>(T requestData)
    {
        // DateParseHandling.None keeps date strings as strings. Without it they would parse to
        // DateTime, fall through to the JSON branch and gain surrounding quotes.
        var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(
            JsonConvert.SerializeObject(requestData), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

        var queryParameters = new List<KeyValuePair<string, object>>();

        foreach (var val in values)
        {
            if (val.Value is Newtonsoft.Json.Linq.JArray a)
            {
                foreach (var v in a)
                {
                    queryParameters.Add(new KeyValuePair<string, object>(val.Key,
                        v.ToString()));
                }
            }
            else if (val.Value == null)
            {
                queryParameters.Add(new KeyValuePair<string, object>(val.Key,
                    null));
            }
            else if (val.Value.GetType() == typeof(string))
            {
                queryParameters.Add(new KeyValuePair<string, object>(val.Key,
                    val.Value.ToString()));
            }
            else
            {
                // Nested objects end up as a JSON string in a single parameter.
                queryParameters.Add(new KeyValuePair<string, object>(val.Key,
                    JsonConvert.SerializeObject(val.Value)));
            }
        }
        return queryParameters.ToArray();
    }

    /// <summary>
    /// Every request path calls this before using _settings or _restClient; it throws unless
    /// InitializeWithSettings has completed.
    /// </summary>
    private void AssertInitialized()
    {
        if (!_initialized)
            throw new Exception("Client has not been initialized yet. Either use the default constructor and call and await InitializeAsync or use the constructor with MobileSettings");
    }

    public void Dispose()
    {
        // Disposes the HttpClient this instance created or received from the builder.
        _restClient.Dispose();
    }
}
