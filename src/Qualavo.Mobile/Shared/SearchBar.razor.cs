/*
 * Passes the current searchValue to the parent's OnSearch callback whenever HandleSubmit runs.
 */
using Microsoft.AspNetCore.Components;

namespace Qualavo.Mobile.Shared;

public partial class SearchBar : ComponentBase
   {
      [Parameter] public EventCallback<string> OnSearch { get; set; }
      private string searchValue;

      private Task HandleSubmit()
      {
         return OnSearch.InvokeAsync(searchValue);
      }
   }
