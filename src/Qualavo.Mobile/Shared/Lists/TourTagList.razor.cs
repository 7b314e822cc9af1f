/*
 * Renders a route's tags as a run of TourTag components, or a plain message when there are none.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Qualavo.Mobile.Components;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.ViewModels;

namespace Qualavo.Mobile.Shared.Lists
{
    public class TourTagList : BaseVMComponent<TourTagListViewModel>
    {
        [Parameter] public override required TourTagListViewModel ViewModel { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Null and empty lists are treated alike. With a TagDescriptor of "checkpoint" the
            // text reads "There are no checkpoint tags on this route".
            if (ViewModel.Tags == null || !ViewModel.Tags.Any())
            {
                builder.OpenElement(0, "div");
                builder.AddMarkupContent(1, "\r\n        There are no ");
                builder.AddContent(2, ViewModel.TagDescriptor);
                builder.AddMarkupContent(3, " tags on this route\r\n    ");
                builder.CloseElement();
                return;
            }

            foreach (Tag tag in ViewModel.Tags)
            {
                // Every TourTag shares sequence number 4 and has no key, so on re-render Blazor
                // matches the tags by position.
                builder.OpenComponent<TourTag>(4);
                builder.AddAttribute(5, "ViewModel", ViewModel.GetTagViewModel(tag));
                builder.CloseComponent();
            }
        }
    }
}
