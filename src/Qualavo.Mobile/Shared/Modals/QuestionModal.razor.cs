/*
 * Drives a Blazor question modal around a QuestionModalViewModel. Close and complete clicks run
 * the parent's callbacks behind a shared ActionInProgress flag, so repeated taps are ignored while
 * a callback is awaited. The component re-renders whenever the view model's Files collection
 * changes, subscribing after the first render and unsubscribing on dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Qualavo.Mobile.Api.Client.Models;
using Qualavo.Mobile.Components;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Models.Enums;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Shared.ViewModels;
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace Qualavo.Mobile.Shared.Modals
{
    public partial class QuestionModal : BaseVMModalComponent<QuestionModalViewModel>
    {
        [Parameter] public string ModalTitle { get; set; }
        [Parameter] public string ModalSubTitle { get; set; }
        [Parameter] public EventCallback OnComplete { get; set; }
        [Parameter] public EventCallback OnHelpClicked { get; set; }
        [Parameter] public EventCallback<string> ShowAlertMessage { get; set; }

        [Parameter] public override required QuestionModalViewModel ViewModel { get; set; }

        [Inject] private IPlatformInfoService platformInfoService { get; set; }

        /// <summary>
        /// Shared busy flag for both handlers; true while a close or complete callback is being
        /// awaited.
        /// </summary>
        private bool ActionInProgress { get; set; }

        private async Task HandleOnClose()
        {
            if (ActionInProgress)
            {
                return;
            }

            // Set and render before awaiting so the UI reflects the busy state during the
            // callback.
            ActionInProgress = true;
            StateHasChanged();
            await OnClose.InvokeAsync();
            ActionInProgress = false;
            StateHasChanged();
        }

        private async Task HandleCompleteClicked()
        {
            // Completion is also gated on the view model's CanComplete rule, so the callback never
            // runs while that is false.
            if (!ActionInProgress && ViewModel.CanComplete)
            {
                ActionInProgress = true;
                StateHasChanged();
                await OnComplete.InvokeAsync();
                StateHasChanged();
                ActionInProgress = false;
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Subscribing only on the first render attaches the handler once; Dispose removes
                // it.
                ViewModel.Files.CollectionChanged += HandleCollectionChanged;
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// async void matches the event's delegate signature; InvokeAsync dispatches the re-render
        /// onto the component's synchronization context, as Blazor requires.
        /// </summary>
        protected async void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            await InvokeAsync(StateHasChanged);
        }

        public new void Dispose()
        {
            ViewModel.Files.CollectionChanged -= HandleCollectionChanged;
            base.Dispose();
        }
    }
}
