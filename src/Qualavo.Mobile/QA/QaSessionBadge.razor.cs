/*
 * Renders a QA session badge from a hand-built render tree: a div with a wrench icon and an
 * environment label, followed by a modal component. The badge's opacity and flush class come from
 * the badge view model, and click and touch start/end events go to it. The badge view model also
 * decides whether the modal is visible and handles its close. The injected modal view model is
 * passed to the modal, and after the first render its session-ended and cache-cleared callbacks
 * are pointed at the badge view model's handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Qualavo.Mobile.Components;
using Qualavo.Mobile.Shared.ViewModels;
using System.Threading.Tasks;

namespace Qualavo.Mobile.QA
{
    public class QaSessionBadge : BaseVMComponent<QaSessionBadgeViewModel>
    {
        /// <summary>
        /// Added to every element, including inside the raw img markup, so the component's scoped
        /// styles select them.
        /// </summary>
        private const string ScopeAttribute = "b-ripxzdomj2";

        [Parameter]
        public override required QaSessionBadgeViewModel ViewModel { get; set; }

        [Inject]
        public QaSessionModalViewModel QaSessionModalViewModel { get; set; } = default!;

        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Wired only once, on the first render, so later renders do not reassign the
                // modal's callbacks.
                QaSessionModalViewModel.OnQaSessionEnded = ViewModel.OnQaSessionEnded;
                QaSessionModalViewModel.OnCacheCleared = ViewModel.OnCacheCleared;
            }

            return base.OnAfterRenderAsync(firstRender);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // At 0.03 the badge is almost invisible but still takes clicks and touches.
            builder.AddAttribute(1, "style", "opacity: " + (ViewModel.IsSessionBadgeFullOpacity ? "1.00" : "0.03"));
            builder.AddAttribute(2, "class", "qa-badge " + (ViewModel.IsFlush ? "flush" : ""));
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.BadgeClicked));
            builder.AddAttribute(4, "ontouchstart", EventCallback.Factory.Create<TouchEventArgs>(this, ViewModel.HandleLongPressStart));
            builder.AddAttribute(5, "ontouchend", EventCallback.Factory.Create<TouchEventArgs>(this, ViewModel.HandleLongPressEnd));
            builder.AddAttribute(6, ScopeAttribute);
            builder.AddMarkupContent(7, "<img class=\"non-selectable\" src=\"/images/qa_wrench.svg\" " + ScopeAttribute + ">");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "non-selectable");
            builder.AddAttribute(10, ScopeAttribute);
            // Only a null name falls back to the label; an empty name renders as empty text.
            builder.AddContent(11, ViewModel.EnvName ?? "QA Session");
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenComponent<QaSessionModal>(12);
            builder.AddComponentParameter(13, "IsVisible", ViewModel.SessionModalVisible);
            builder.AddComponentParameter(14, "OnClose", EventCallback.Factory.Create(this, ViewModel.CloseSessionModal));
            builder.AddComponentParameter(15, "ViewModel", QaSessionModalViewModel);
            builder.CloseComponent();
        }
    }
}
