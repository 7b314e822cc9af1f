namespace Qualavo.Sdk;

public enum ApiServiceName
{
    MobileApiGateway
}

/// <summary>
/// Get is 0, so a WebServiceMethod attribute that never sets HttpMethod declares a GET.
/// </summary>
public enum WebServiceMethodHttpMethod
{
    Get,
    Post
}

/// <summary>
/// Declares the microservice behind the API gateway that serves a contract interface, its base path and status path.
/// </summary>
[AttributeUsage(AttributeTargets.Interface)]
public class ApiServiceGatewayIntegrationAttribute : Attribute
{
    public ApiServiceName MicroserviceName { get; set; }
    /// <summary>
    /// Path and StatusApiPath start as empty strings, so an attribute that omits them reads as
    /// empty rather than null.
    /// </summary>
    public string Path { get; set; } = string.Empty;
    public string StatusApiPath { get; set; } = string.Empty;
}

/// <summary>
/// Declares the HTTP method, action and URI query parameters of a contract method.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class WebServiceMethodAttribute : Attribute
{
    public WebServiceMethodHttpMethod HttpMethod { get; set; }
    public string Action { get; set; } = string.Empty;
    public string UriQueryParamNames { get; set; } = string.Empty;
}
