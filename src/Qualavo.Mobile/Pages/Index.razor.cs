/*
 * Component on the root route that redirects to /dashboard through the injected NavigationManager
 * as soon as it initializes.
 */
using Microsoft.AspNetCore.Components;
using System;

namespace Qualavo.Mobile.Pages
{
    [Route("/")]
    public class Index : ComponentBase
    {
        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;
        protected override void OnInitialized()
        {
            NavigationManager.NavigateTo("/dashboard");
        }
    }
}
