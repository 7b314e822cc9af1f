/*
 * Component that navigates to the login page as soon as it initializes, rendering nothing itself.
 */
using Microsoft.AspNetCore.Components;

namespace Qualavo.Mobile;

public class RedirectToLogin : ComponentBase {
   [Inject]
   private NavigationManager Navigation { get; set; }
    
   protected override void OnInitialized()
   {
       Navigation.NavigateTo("/login");
   }
}
