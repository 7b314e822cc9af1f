/*
 * Supplies the stored auth token as an already completed task, returning an empty string when
 * storage holds none.
 */
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.GuardTours.Client;

namespace Qualavo.Mobile.Shared.Services
{
    public class TokenProvider : ITokenProvider
    {
        private IStorageService StorageService { get; }


        public TokenProvider(IStorageService storageService)
        {
            StorageService = storageService;
        }

        public Task<string> GetToken()
        {
            return Task.FromResult(StorageService.GetAuthToken() ?? string.Empty);
        }
    }
}
