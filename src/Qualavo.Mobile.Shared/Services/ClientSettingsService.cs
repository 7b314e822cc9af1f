/*
 * Connects the app to a company's mobile back end and publishes the settings that come back.
 * SetupMobileClient asks QualavoMobileClient.GetAndInitializeAsync for an initialized client and
 * its provisioning response. It then registers that response's settings and the client with the
 * dependency service, in that order. Failures are logged and either rethrown or turned into
 * ConnectivityException or MobileClientException. RegisterClientSettings writes the Guard Tours
 * values both to a newly registered settings object and to the shared injected instance.
 */
using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Api.Client;
using Qualavo.Mobile.Api.Client.Models;
using Qualavo.Mobile.Api.Contract;
using Qualavo.Mobile.Shared.Exceptions;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.GuardTours.Client;
using Qualavo.GuardTours.Versioning;
using System.Diagnostics;
using IAppInfoProvider = Qualavo.Mobile.Shared.Services.Interfaces.IAppInfoProvider;

namespace Qualavo.Mobile.Shared.Services
{
    public class ClientSettingsService : IClientSettingsService
    {
        private readonly IQualavoDependencyService _dependencyService;
        private readonly IAppInfoProvider _appInfoProvider;
        private readonly IQualavoMobileSettingsProvider _provider;
        private readonly GuardToursApiClientSettings _apiClientSettings;
        private readonly ILogger<IClientSettingsService> _logger;

        public ClientSettingsService(IQualavoDependencyService qualavoDependencyService, IAppInfoProvider appInfoProvider, IQualavoMobileSettingsProvider mobileSettingsProvider, GuardToursApiClientSettings apiClientSettings, ILogger<IClientSettingsService> logger)
        {
            _dependencyService = qualavoDependencyService;
            _apiClientSettings = apiClientSettings;
            _appInfoProvider = appInfoProvider;
            _provider = mobileSettingsProvider;
            _logger = logger;
        }

        /// <summary>
        /// Returns the provisioning response to the caller after registration, so the caller can
        /// read anything beyond the settings. The finally block logs elapsed time whether the call
        /// succeeds or throws.
        /// </summary>
        public async Task<ProvisioningInfoResponse> SetupMobileClient(string companyDomain)
        {
            var sw = Stopwatch.StartNew();

            try
            {
                var (client, response) = await QualavoMobileClient.GetAndInitializeAsync(companyDomain, ServiceUrls.MobileBaseUrl, _appInfoProvider.GetLogProperties());

                RegisterClientSettings(response.Settings);
                _dependencyService.Register<IQualavoMobileClient>(client);

                return response;
            }
            catch (ModelStateException stateEx)
            {
                // Provisioning-code errors are logged at debug level only and rethrown unchanged,
                // so the caller receives the original ModelStateException.
                _logger.LogDebug(stateEx, "Provisioning Code Error.");
                throw;
            }
            catch (Exception ex)
            {
                // Only an exception whose message equals this exact text is reported as a
                // connectivity problem; any other text falls through to the generic
                // MobileClientException below.
                if (ex.Message == "Failed to get provisioning info.")
                {
                    _logger.LogDebug(ex, "Failed to get provisioning info.");
                    throw new ConnectivityException();
                }

                _logger.LogAdaptive(ex, "Failed to initialize QualavoMobileClient. {message}", ex.Message);
                throw new MobileClientException("An unknown error has occurred.", ex);
            }
            finally
            {
                _logger.LogDebug("{callback} took {ms}ms.", "QualavoMobileClient.GetAndInitializeAsync", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// The Guard Tours values are written in two places: a new object registered as
        /// IGuardToursApiClientSettings, and the injected _apiClientSettings instance. Copying into
        /// the injected instance lets objects that already hold a reference to it see the new base
        /// URL, tenant and API version.
        /// </summary>
        private void RegisterClientSettings(QualavoMobileSettings mobileSettings)
        {
            var settings = new GuardToursApiClientSettings
            {
                BaseUrl = mobileSettings.GuardToursBaseUrl,
                Tenant = mobileSettings.Tenant,
                ApiVersion = QualavoGuardTourApiVersion.LatestApiVersion.ToString()
            };

            _dependencyService.Register<IGuardToursApiClientSettings>(settings);
            _apiClientSettings.BaseUrl = mobileSettings.GuardToursBaseUrl;
            _apiClientSettings.Tenant = mobileSettings.Tenant;
            _apiClientSettings.ApiVersion = settings.ApiVersion;
            _dependencyService.Register(mobileSettings);
            _provider.UpdateSettings(mobileSettings);
        }
    }
}
