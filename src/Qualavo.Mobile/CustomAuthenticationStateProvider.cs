/*
 * Derives the Blazor UI's signed-in state from whether a stored auth token exists. A token yields
 * an authenticated user, while no token or a storage error yields an anonymous one.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Qualavo.Mobile.Shared.Services.Interfaces;
using System.Security.Claims;

namespace Qualavo.Mobile
{
    public class CustomAuthenticationStateProvider : AuthenticationStateProvider
    {
        private IStorageService StorageService { get; }

        public CustomAuthenticationStateProvider(IStorageService storageService)
        {            
            StorageService = storageService;        
        }

        public override Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            try
            {
                var storedToken = StorageService.GetAuthToken();

                if (storedToken != null)
                {
                    // Giving an authentication type makes IsAuthenticated true, and the name claim
                    // holds the same fixed value whatever the token contains.
                    var identity = new ClaimsIdentity(new[] {
                new Claim(ClaimTypes.Name, "Sample User")
            }, "Api Token");

                    var user = new ClaimsPrincipal(identity);
                    return Task.FromResult(new AuthenticationState(user));
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Request failed:" + ex.ToString());
            }

            // A principal with no identity counts as not authenticated.
            return Task.FromResult(new AuthenticationState(new ClaimsPrincipal()));
        }
    }
}
