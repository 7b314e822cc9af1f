/*
 * Renders the app's top bar from a HeaderViewModel passed in as a parameter. The bar holds a logo
 * link to the dashboard and, unless log-out is hidden, a settings dropdown with Test Device GPS,
 * optional Contacts and Sign Out items, plus a pulsing button while background work runs. It also
 * renders three modals whose visibility comes from view model flags. Menu and modal handlers only
 * flip those flags, and re-rendering draws the new state. While the component is live, the view
 * model is subscribed to the guard info service's PIN change event.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Qualavo.Mobile.Components;
using Qualavo.Mobile.Shared.Modals;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.ViewModels;

namespace Qualavo.Mobile.Shared;

public class Header : BaseVMComponent<HeaderViewModel>
{
    /// <summary>
    /// Every element and inline markup fragment carries this attribute so that scoped CSS rules for
    /// the header apply to them. The same literal is repeated inside the markup strings, so both
    /// must be changed together.
    /// </summary>
    private const string ScopeId = "b-ms34ajrprr";

    /// <summary>
    /// Subscribes before calling Initialize, so a PIN change raised during or after initialization
    /// reaches the view model.
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        GuardInfoService.PinInfoChanged += ViewModel.HandlePinInfoChanged;
        
        ViewModel.Initialize();
        
        return base.OnInitializedAsync();
    }

    /// <summary>
    /// Removes the handler added in OnInitializedAsync so the service holds no reference to this
    /// view model after the header is gone.
    /// </summary>
    public override void Dispose()
    {
        GuardInfoService.PinInfoChanged -= ViewModel.HandlePinInfoChanged;
        
        base.Dispose();
    }

    /// <summary>
    /// Sequence numbers are fixed literals that increase in source order, including inside the
    /// conditional blocks. Blazor's diff uses them to match elements between renders, so they must
    /// never be computed or reused.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "header");
        builder.AddAttribute(2, ScopeId);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "header-logo");
        builder.AddAttribute(5, ScopeId);
        builder.OpenComponent<NavLink>(6);
        builder.AddComponentParameter(7, "href", "dashboard");
        builder.AddComponentParameter(8, "Match", NavLinkMatch.All);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(logoBuilder =>
            logoBuilder.AddMarkupContent(10, "<img src=\"images/logo.svg\" b-ms34ajrprr>")));
        builder.CloseComponent();
        builder.CloseElement();

        // When HideLogOut is true, the whole dropdown is left out, including the background task
        // button and every menu item.
        if (!ViewModel.HideLogOut)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "header-config dropdown");
            builder.AddAttribute(13, ScopeId);

            if (ViewModel.IsBackgroundTaskInProgress)
            {
                builder.OpenElement(14, "button");
                builder.AddAttribute(15, "class", "btn");
                builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.BackgroundTasksButtonTapped));
                builder.AddAttribute(17, ScopeId);
                builder.AddMarkupContent(18, "<img src=\"images/cloud-up-pulse.svg\" b-ms34ajrprr>");
                builder.CloseElement();
            }

            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "class", "btn");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMenu));
            // Losing focus on the settings button closes the menu, so clicking elsewhere dismisses
            // it.
            builder.AddAttribute(22, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, HideMenu));
            builder.AddAttribute(23, ScopeId);
            builder.AddMarkupContent(24, "<img src=\"images/header-config.svg\" b-ms34ajrprr>");
            builder.CloseElement();
            builder.AddMarkupContent(25, "\r\n            ");

            builder.OpenElement(26, "ul");
            // Appends "show" only while ShowMenu is true, giving "dropdown-menu dropdown-menu-end
            // show". Otherwise the class ends with a trailing space and the menu stays hidden.
            builder.AddAttribute(27, "class", "dropdown-menu dropdown-menu-end " + (ViewModel.ShowMenu ? "show" : null));
            builder.AddAttribute(28, "data-bs-popper");
            builder.AddAttribute(29, ScopeId);

            builder.OpenElement(30, "li");
            builder.AddAttribute(31, ScopeId);
            builder.OpenElement(32, "a");
            builder.AddAttribute(33, "class", "dropdown-item");
            builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.OnTestDevice));
            builder.AddAttribute(35, ScopeId);
            builder.AddContent(36, "Test Device GPS");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(37, "\r\n                ");
            builder.AddMarkupContent(38, "<li b-ms34ajrprr><hr class=\"dropdown-divider\" b-ms34ajrprr></li>");

            // The Contacts item and its divider appear only when contacts are enabled. Sign Out
            // directly follows the first divider otherwise.
            if (ViewModel.ContactsAreEnabled)
            {
                builder.OpenElement(39, "li");
                builder.AddAttribute(40, ScopeId);
                builder.OpenElement(41, "a");
                builder.AddAttribute(42, "class", "dropdown-item");
                builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.OnShowContacts));
                builder.AddAttribute(44, ScopeId);
                builder.AddContent(45, "Contacts");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(46, "\r\n                    ");
                builder.AddMarkupContent(47, "<li b-ms34ajrprr><hr class=\"dropdown-divider\" b-ms34ajrprr></li>");
            }

            builder.OpenElement(48, "li");
            builder.AddAttribute(49, ScopeId);
            builder.OpenElement(50, "a");
            builder.AddAttribute(51, "class", "dropdown-item");
            builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.OnLogOut));
            builder.AddAttribute(53, ScopeId);
            builder.AddContent(54, "Sign Out");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(55, "\r\n");

        // The modals are always in the render tree. Each receives its visibility flag and a close
        // callback that clears that flag.
        builder.OpenComponent<ContactsModal>(56);
        builder.AddComponentParameter(57, "IsVisible", ViewModel.ShowContacts);
        builder.AddComponentParameter(58, "OnClose", EventCallback.Factory.Create(this, CloseContacts));
        builder.AddComponentParameter(59, "LocationName", ViewModel.LocationName);
        builder.AddComponentParameter(60, "Pin", ViewModel.Pin);
        builder.AddComponentParameter(61, "ProvisioningCode", ViewModel.ProvisioningCode);
        builder.CloseComponent();
        builder.AddMarkupContent(62, "\r\n");

        builder.OpenComponent<DeviceTestModal>(63);
        builder.AddComponentParameter(64, "IsVisible", ViewModel.ShowTest);
        builder.AddComponentParameter(65, "OnClose", EventCallback.Factory.Create(this, CloseTest));
        builder.CloseComponent();
        builder.AddMarkupContent(66, "\r\n    ");

        builder.OpenComponent<BackgroundTasksModal>(67);
        builder.AddComponentParameter(68, "IsVisible", ViewModel.BackgroundTasksModalVisible);
        builder.AddComponentParameter(69, "OnClose", EventCallback.Factory.Create(this, ViewModel.CloseBackgroundTasksModal));
        // Passes the injected modal view model, not one owned by HeaderViewModel.
        builder.AddComponentParameter(70, "ViewModel", BackgroundTasksModalViewModel);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each click inverts ShowMenu, so a second click on the settings button closes an open menu.
    /// </summary>
    private void ToggleMenu()
    {
        ViewModel.ShowMenu = !ViewModel.ShowMenu;
    }

    private void HideMenu()
    {
        ViewModel.ShowMenu = false;
    }

    /// <summary>
    /// Unlike the other close handlers, this one also requests a re-render explicitly after
    /// clearing ShowContacts.
    /// </summary>
    private void CloseContacts()
    {
        ViewModel.ShowContacts = false;
        StateHasChanged();
    }

    private void CloseTest()
    {
        ViewModel.ShowTest = false;
    }
    
    [Inject]
    private IGuardInfoService GuardInfoService { get; set; }

    /// <summary>
    /// Required parameter; the parent must supply the view model the header reads and mutates.
    /// </summary>
    [Parameter]
    public override required HeaderViewModel ViewModel { get; set; }

    [Inject]
    public BackgroundTasksModalViewModel BackgroundTasksModalViewModel { get; set; }
}
