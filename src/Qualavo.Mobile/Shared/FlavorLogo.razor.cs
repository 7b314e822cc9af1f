/*
 * Renders the logo image inside a clickable div and turns rapid clicks into a TripleTapped
 * callback. The first click starts a one-shot 400 ms timer, and clicks inside that window only add
 * to a counter. When the timer fires, the count is checked on the component's dispatcher and then
 * reset. So exactly three clicks raise TripleTapped, while two or four do nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Qualavo.Mobile.Shared.Services.Interfaces;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Qualavo.Mobile.Shared
{
    public class FlavorLogo : ComponentBase, IDisposable
    {
        [Parameter]
        public string Flavor { get; set; } = "protos";
        [Parameter]
        public EventCallback LongPressed { get; set; }
        [Parameter]
        public EventCallback TripleTapped { get; set; }

        [Inject]
        private IPlatformInfoService PlatformInfo { get; set; } = default!;

        private DateTime PressStarted { get; set; } = default!;

        private ElementReference FlavorImage { get; set; } = default!;
        private int clickCount = 0;
        private Timer clickTimer;

        public FlavorLogo()
        {
            // Timer for 400ms to detect multi-clicks
            clickTimer = new Timer(400);
            clickTimer.Elapsed += (sender, e) => EvaluateClickCount();
            // One-shot: the window opens at the first click and later clicks do not extend it.
            clickTimer.AutoReset = false;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "flavorLogo");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnImageClick));
            builder.AddElementReferenceCapture(3, reference => FlavorImage = reference);
            builder.AddMarkupContent(4, "<img src=\"images/logo.svg\" class=\"non-selectable m-auto\">");
            builder.CloseElement();
        }

        private void OnImageClick()
        {
            clickCount++;

            // Start the timer if not already running
            if (!clickTimer.Enabled)
            {
                clickTimer.Start();
            }
        }

        private void EvaluateClickCount()
        {
            // Elapsed fires on a thread-pool thread, so the count check, the callback and the
            // re-render are moved onto the component's dispatcher.
            InvokeAsync(() =>
            {
                if (clickCount == 3)
                {
                    TripleTapped.InvokeAsync();
                }

                // Reset the click count after evaluation
                clickCount = 0;
                StateHasChanged();
            });
        }

        /// <summary>
        /// Releases the click timer together with the component.
        /// </summary>
        void IDisposable.Dispose() => clickTimer?.Dispose();
    }
}
