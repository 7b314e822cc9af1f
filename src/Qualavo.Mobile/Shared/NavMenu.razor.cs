/*
 * Builds the bottom navigation bar of NavLink items: Home, Incident, Visit, Broadcasts and, when
 * ShowTours is true, Tours. Incident and Visit carry a numeric badge from the draft-count
 * parameters whenever that count is above zero. On initialisation the flavor saved in storage is
 * read into CurrentFlavor, falling back to "protos". Rendering reads only the parameters, so a
 * parent changes the badges or the Tours item by passing new values.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Shared.ViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Security.Claims;

namespace Qualavo.Mobile.Shared
{
    public class NavMenu : ComponentBase
    {
        [Parameter] public int DraftIncidentsCount { get; set; }
        [Parameter] public EventCallback<int> DraftIncidentsCountChanged { get; set; }
        [Parameter] public int DraftVisitsCount { get; set; }
        [Parameter] public EventCallback<int> DraftVisitsCountChanged { get; set; }
        [Inject] private IStorageService StorageService { get; set; } = default!;

        [Parameter]
        public bool ShowTours { get; set; } = true;
        /// <summary>
        /// Holds the stored flavor name. It starts as "protos" and is overwritten once during
        /// initialisation.
        /// </summary>
        public string CurrentFlavor { get; set; } = "protos";

        protected override async Task OnInitializedAsync()
        {
            var flavorFromStorage = StorageService.GetFlavor();
            // A null, empty or whitespace-only stored value counts as missing, so CurrentFlavor
            // becomes "protos" rather than, say, "  ".
            CurrentFlavor = string.IsNullOrWhiteSpace(flavorFromStorage) ? "protos" : flavorFromStorage;

            await base.OnInitializedAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per source position and continue through the ChildContent
            // lambdas. Blazor's diff matches frames by them, so a new item should take fresh
            // numbers rather than reuse ones that belong to a different position.
            builder.OpenElement(0, "nav");
            builder.AddAttribute(1, "class", "navbarApp");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "navbarApp-item");
            builder.OpenComponent<NavLink>(4);
            builder.AddAttribute(5, "class", "navbarApp-link");
            builder.AddAttribute(6, "href", "dashboard");
            // NavLinkMatch.All keeps Home active only on the exact dashboard URL. The other links
            // use the default prefix match, so a subpath under visit still highlights Visit.
            builder.AddAttribute(7, "Match", NavLinkMatch.All);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(9, "<img id=\"dashboardIcon\" src=\"images/menu-icon-home.svg\">\r\n            ");
                content.AddMarkupContent(10, "<span class=\"navbarApp-linkLabel\">Home</span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "navbarApp-item");
            builder.OpenComponent<NavLink>(13);
            builder.AddAttribute(14, "class", "navbarApp-link");
            builder.AddAttribute(15, "href", "Incident");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
            {
                // The badge appears only for positive counts; zero or a negative value renders
                // just the icon and label. The badge comes before the icon and is placed by its
                // absolute-positioning CSS classes.
                if (DraftIncidentsCount > 0)
                {
                    content.OpenElement(17, "span");
                    content.AddAttribute(18, "class", "alertBadge d-block ms-4 position-absolute");
                    content.AddContent(19, DraftIncidentsCount);
                    content.CloseElement();
                }
                content.AddMarkupContent(20, "<img id=\"incidentIcon\" src=\"images/menu-icon-incident.svg\">\r\n            ");
                content.AddMarkupContent(21, "<span class=\"navbarApp-linkLabel\">Incident</span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "navbarApp-item");
            builder.OpenComponent<NavLink>(24);
            builder.AddAttribute(25, "class", "navbarApp-link");
            builder.AddAttribute(26, "href", "visit");
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(content =>
            {
                // Same badge rule as Incident, driven by DraftVisitsCount.
                if (DraftVisitsCount > 0)
                {
                    content.OpenElement(28, "span");
                    content.AddAttribute(29, "class", "alertBadge d-block ms-4 position-absolute");
                    content.AddContent(30, DraftVisitsCount);
                    content.CloseElement();
                }
                content.AddMarkupContent(31, "<img id=\"supervisorIcon\" src=\"images/menu-icon-person.svg\">\r\n            ");
                content.AddMarkupContent(32, "<span class=\"navbarApp-linkLabel\">Visit</span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "navbarApp-item");
            // Cascades the value false to everything inside this item, including the Broadcasts
            // NavLink and its content, for any descendant that declares a matching bool cascading
            // parameter.
            builder.OpenComponent<CascadingValue<bool>>(35);
            builder.AddAttribute(36, "Value", false);
            builder.AddAttribute(37, "ChildContent", (RenderFragment)(cascaded =>
            {
                cascaded.OpenComponent<NavLink>(38);
                cascaded.AddAttribute(39, "class", "navbarApp-link");
                cascaded.AddAttribute(40, "href", "broadcasts");
                cascaded.AddAttribute(41, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(42, "<img id=\"broadcastsIcon\" src=\"images/menu-icon-broadcast.svg\">\r\n                ");
                    content.AddMarkupContent(43, "<span class=\"navbarApp-linkLabel\">Broadcasts</span>");
                }));
                cascaded.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // When ShowTours is false, sequences 44 to 51 are left out and the diff removes the
            // Tours item. Those numbers stay reserved for it.
            if (ShowTours)
            {
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "navbarApp-item");
                builder.OpenComponent<NavLink>(46);
                builder.AddAttribute(47, "class", "navbarApp-link");
                builder.AddAttribute(48, "href", "tours");
                builder.AddAttribute(49, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(50, "<img id=\"toursIcon\" src=\"images/menu-icon-tour.svg\">\r\n                ");
                    content.AddMarkupContent(51, "<span class=\"navbarApp-linkLabel\">Tours</span>");
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
