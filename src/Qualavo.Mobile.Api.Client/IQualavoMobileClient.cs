/*
 * Declares the mobile API client contracts. A general client turns a PIN verification request into
 * an AuthToken, then sends typed requests to relative URLs with that token. Feature clients cover
 * incidents, IVR web data, templates, training videos, GPS punches and version info. Every feature
 * method except the version-info ones takes an AuthToken, so callers must authorize first.
 * S3UploadRequestAsync returns a list of bucket, key and URL items.
 */
using Qualavo.Mobile.Api.Client.Models;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Api.Contract.TrainingVideo;
using Qualavo.Mobile.Api.Contract.GpsPunch;
using Qualavo.Mobile.Api.Contract.Incident;
using System.Net.Http;
using Qualavo.Mobile.Api.Shared;
using Qualavo.Mobile.Api.Contract.Template;

namespace Qualavo.Mobile.Api.Client;

public interface IQualavoMobileClient
{
    public Task<AuthToken> AuthorizeAsync(VerifyPinAuthenticationRequest requestData);
    /// <summary>
    /// Sends requestData without reading a typed response back. The class constraint keeps value
    /// types out of TRequest.
    /// </summary>
    public Task PostAsync<TRequest>(TRequest requestData, string relativeUrl, AuthToken authToken) where TRequest : class;
    /// <summary>
    /// Both TRequest and TResponse are limited to reference types.
    /// </summary>
    public Task<TResponse> RequestAsync<TRequest, TResponse>(TRequest requestData, string relativeUrl, HttpMethod method, RequestParameterType requestParameterType, AuthToken authToken) where TRequest : class where TResponse : class;
    /// <summary>
    /// This overload sends only the URL, method and token, with no request object.
    /// </summary>
    public Task<TResponse> RequestAsync<TResponse>(string relativeUrl, HttpMethod method, AuthToken authToken) where TResponse : class;
    public Task<S3UploadResponse> S3UploadRequestAsync(S3UploadRequest requestData, AuthToken authToken);
}

public interface IQualavoMobileIncidentClient
{
    Task<CreateIncidentResponse> CreateIncidentAsync(CreateIncidentRequest request, AuthToken authToken);
    Task<GetIncidentCategoriesResponse> GetIncidentCategoriesAsync(AuthToken authToken);
    Task<CreateSupervisorVisitResponse> CreateSupervisorVisitAsync(CreateSupervisorVisitRequest request, AuthToken authToken);
}

public interface IQualavoMobileIvrWebClient
{
    Task<GetPinInfoResponse> GetPinInfoAsync(AuthToken authToken);
    Task<GetBroadcastMessagesForMobileResponse> GetBroadcastMessagesForMobileAsync(AuthToken authToken, GetBroadcastMessagesForMobileRequest request);
    Task<GetPostOrdersResponse> GetPostOrdersAsync(AuthToken authToken, GetPostOrdersRequest request);
}

public interface IQualavoMobileTemplateClient
{
    Task<GetIncidentTemplateResponse> GetIncidentTemplateAsync(GetIncidentTemplateRequest request, AuthToken authToken);
}

public interface IQualavoMobileTrainingVideoClient
{
    Task CreateTrainingVideoSession(CreateTrainingVideoSessionRequest request, AuthToken authToken);
    Task UpdateTrainingVideoStatistics(UpdateTrainingVideoStatisticsRequest request, AuthToken authToken);
}

public interface IQualavoMobileGpsPunchClient
{
    Task MobileSessionPunchAsync(MobileSessionPunchRequest request, AuthToken authToken);
}

public interface IQualavoMobileVersionInfoClient
{
    /// <summary>
    /// Neither version-info method takes an AuthToken, so they can be called without authorizing
    /// first.
    /// </summary>
    Task<VersionInfoResponse> GetMobileApiDeprecatedVersions();
    Task<VersionInfoDeprecatedResponse> GetAppDeprecatedVersions();
}
