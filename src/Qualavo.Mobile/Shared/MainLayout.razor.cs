/*
 * Acts as the app's root layout. At initialization it hooks injected services and view models to
 * its own state, and when a connection is available it checks whether the app version is near
 * expiry and whether the user is signed in. Each render shows one of four views around the page: a
 * loader, an expiry notice, the login screen or the signed-in shell. The render tree is built by
 * hand and cascades the layout instance itself, so descendants can switch modal mode, the tours
 * menu or the change-PIN dialog. Both sign-out and change-PIN end in OnLoggedOut, while toasts
 * from the dialog service go to a captured notification component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Plugin.LocalNotification;
using Qualavo.Mobile.Authentication;
using Qualavo.Mobile.QA;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Shared.ViewModels;
using System.Linq;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;
using Button = Telerik.Blazor.Components.TelerikButton;

namespace Qualavo.Mobile.Shared;

[Layout(typeof(TelerikLayout))]
public class MainLayout : LayoutComponentBase, IDisposable
{
    /// <summary>
    /// Added as a valueless attribute to every element built here, and the same token is written
    /// inside each literal markup string below, so the two must change together.
    /// </summary>
    private const string ScopeId = "b-k75l21ktm8";

    private bool _isModal;
    /// <summary>
    /// Starts true, so the login screen shows until LoadSettings finds an authenticated user; when
    /// offline LoadSettings never runs and this stays true.
    /// </summary>
    private bool _isLoggedOut = true;
    private bool _isQaSession;

    [Inject]
    public required QaSessionBadgeViewModel QaSessionViewModel { get; set; }

    [Inject]
    public required HeaderViewModel HeaderViewModel { get; set; }

    public TelerikNotification? NotificationReference { get; set; }
    /// <summary>
    /// Null when no expiry was reported or the check was skipped while offline; a value enables the
    /// expiry-notice branch of RenderPage.
    /// </summary>
    private DateTime? BuildExpirationDate { get; set; }
    /// <summary>
    /// True only when the stored acknowledgement date is later than today, or after the user skips
    /// the notice in this session.
    /// </summary>
    private bool AppVersionExpirationAcknowledged { get; set; }
    private bool IsBusy { get; set; }
    private bool ShowLogOut { get; set; }
    private bool ShowChangePin { get; set; }

    [Inject]
    private IClientSettingsService ClientSettingsService { get; set; } = null!;

    [Inject]
    private IQaSessionService QaSessionService { get; set; } = null!;

    [Inject]
    private NavigationManager Navigation { get; set; } = null!;

    [Inject]
    private IConnectivityService ConnectivityService { get; set; } = null!;

    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private ILogger<MainLayout> Logger { get; set; } = null!;

    [Inject]
    private IQualavoDependencyService DependencyService { get; set; } = null!;

    [Inject]
    private IStorageService StorageService { get; set; } = null!;

    [Inject]
    private IApiVersionService ApiVersionService { get; set; } = null!;

    [Inject]
    private IAuthenticationService AuthenticationService { get; set; } = null!;

    [Inject]
    private ITourCacheService TourCacheService { get; set; } = null!;

    /// <summary>
    /// The setter queues a re-render through InvokeAsync so it can be called from code outside the
    /// renderer's dispatcher; the task is not awaited, so the render happens afterwards.
    /// </summary>
    public bool IsLoggedOut
    {
        get => _isLoggedOut;
        set
        {
            _isLoggedOut = value;
            this.InvokeAsync(StateHasChanged);
        }
    }

    private string CurrentFlavor { get; set; } = null!;

    // Tours
    private bool ShowTours { get; set; }

    /// <summary>
    /// Unlike the property setters, this calls StateHasChanged directly, so it must be called on
    /// the renderer's dispatcher.
    /// </summary>
    public void DoShowTours(bool showTours)
    {
        ShowTours = showTours;

        StateHasChanged();
    }

    public bool IsModal
    {
        get => _isModal;
        set
        {
            _isModal = value;
            this.InvokeAsync(StateHasChanged);
        }
    }

    public bool IsQaSession
    {
        get => _isQaSession;
        set
        {
            _isQaSession = value;
            this.InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Set by storage events and by NavMenu callbacks, neither of which requests a render, so a new
    /// count reaches NavMenu on the next render.
    /// </summary>
    private int DraftIncidentsCount { get; set; }
    private int DraftVisitsCount { get; set; }
    public bool IsUpdatingTour { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // The view-model callbacks are attached before the try block, so the QA badge and header
        // keep working even if loading below throws.
        QaSessionViewModel.OnCacheCleared = EventCallback.Factory.Create(this, OnLoggedOut);
        QaSessionViewModel.OnQaSessionEnded = EventCallback.Factory.Create(this, OnQaSessionEnded);
        HeaderViewModel.LoggedOut = EventCallback.Factory.Create(this, () => ShowLogOut = true);
        // The header's sign-out control follows IsLoggedOut and is refreshed wherever that flag
        // changes.
        HeaderViewModel.HideLogOut = IsLoggedOut;
        try
        {
            // Load last flavor from storage or default to protos.
            var flavor = StorageService.GetFlavor();
            // An empty or whitespace stored flavor falls back to the default; the value is only
            // handed to the loader and the expiry notice.
            CurrentFlavor = string.IsNullOrWhiteSpace(flavor) ? "protos" : flavor;

            // Read before LoadDashboard so the QA badge state is known before settings load.
            IsQaSession = StorageService.IsQaSessionActive();
            await LoadDashboard();
            ConnectivityService.ConnectivityChanged += () => InvokeAsync(StateHasChanged);

            DialogService.ToastCalled += DialogService_ToastCalled;
            // Tour update progress drives the "Updating Tours" banner and needs an explicit
            // re-render because it comes from a service event.
            ConnectivityService.TourUpdating += (bool updating) =>
            {
                IsUpdatingTour = updating;
                InvokeAsync(StateHasChanged);
            };

            StorageService.DraftIncidentsCountUpdated += (int count) =>
            {
                DraftIncidentsCount = count;
            };
            StorageService.DraftVisitsCountUpdated += (int count) =>
            {
                DraftVisitsCount = count;
            };
            // Called after both count handlers are attached, so any counts it raises are received.
            StorageService.InitializeCounters();
        }
        catch (Exception ex)
        {
            // The exception is logged and not rethrown, so the layout keeps its defaults, which
            // show the login screen.
            Logger.LogError(ex, "Failed to initialize main layout. {message}", ex.Message);
        }

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Removes the toast handler added in OnInitializedAsync.
    /// </summary>
    void IDisposable.Dispose() => DialogService.ToastCalled -= DialogService_ToastCalled;

    /// <summary>
    /// Ending a QA session also signs the user out.
    /// </summary>
    private void OnQaSessionEnded()
    {
        IsQaSession = false;
        OnLoggedOut();
    }

    /// <summary>
    /// Settings load only when online, and when an expiry date exists only if it was acknowledged
    /// and has not passed. For example, with expiry in ten days and no acknowledgement, nothing
    /// loads and the notice shows until the skip callback runs.
    /// </summary>
    private async Task LoadDashboard()
    {
        if (QaSessionService.IsQaSessionEnvironmentSet())
        {
            QaSessionService.SetupQaSession();
        }

        if (ConnectivityService.IsConnected)
        {
            var mobileBaseUrl = ServiceUrls.MobileBaseUrl;
            IsBusy = true;
            // IsBusy is set before this await, and the explicit StateHasChanged at the end renders
            // the outcome.
            var versionExpirationDate = await ApiVersionService.GetNextApiExpirationDate();
            if (versionExpirationDate.HasValue)
            {
                AppVersionExpirationAcknowledged = StorageService.GetAppVersionExpirationLastAcknowledged() > DateTime.Today;
                BuildExpirationDate = versionExpirationDate.Value;
                // An acknowledged but already passed expiry loads nothing, and RenderPage keeps
                // showing the notice.
                if (AppVersionExpirationAcknowledged && BuildExpirationDate.Value >= DateTime.Now)
                {
                    await LoadSettings();
                }
            }
            else
            {
                // With no expiry date there is nothing to acknowledge, so settings load straight
                // away.
                await LoadSettings();
            }
        }

        StateHasChanged();
        IsBusy = false;
    }

    /// <summary>
    /// Invoked by the expiry notice's skip action. It marks the expiry acknowledged for this
    /// session only and loads settings; if the expiry has already passed, RenderPage still shows
    /// the notice.
    /// </summary>
    private async Task HandleVersionExpirationSkipCallback()
    {
        IsBusy = true;
        AppVersionExpirationAcknowledged = true;
        await LoadSettings();
        IsBusy = false;
    }

    /// <summary>
    /// Sets up the mobile client for the stored company domain only when authenticated and a domain
    /// is stored, then sets the signed-in state from authentication alone, so a missing domain
    /// still counts as signed in.
    /// </summary>
    private async Task LoadSettings()
    {
        try
        {
            var authenticated = AuthenticationService.IsAuthenticated();
            if (authenticated)
            {
                var companyDomain = StorageService.GetCompanyDomain();
                if (companyDomain.HasValue())
                {
                    await ClientSettingsService.SetupMobileClient(companyDomain);
                }
            }

            IsLoggedOut = !authenticated;
            HeaderViewModel.HideLogOut = IsLoggedOut;
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // On failure IsLoggedOut is left unchanged, so the user stays on whatever screen was
            // showing.
            Logger.LogAdaptive(ex, "Failed to load settings. {message}", ex.Message);
        }
    }

    /// <summary>
    /// The reference is captured during rendering, so a toast raised before the first render is
    /// dropped by the null check.
    /// </summary>
    private void DialogService_ToastCalled(object? sender, string toast)
    {
        NotificationReference?.Show(new NotificationModel
        {
            Closable = false,
            Text = toast
        });
    }

    /// <summary>
    /// Does not request a render itself; the dialog appears on the next render.
    /// </summary>
    public void DoShowChangePin()
    {
        ShowChangePin = true;
    }

    /// <summary>
    /// Shared by the sign-out and change-PIN dialogs and by the QA view model. It clears and
    /// cancels local notifications, signs out, drops cached tour data, closes both dialogs and
    /// marks the user logged out. Refresh then reloads the current location with the login screen
    /// showing.
    /// </summary>
    public void OnLoggedOut()
    {
        LocalNotificationCenter.Current.ClearAll();
        LocalNotificationCenter.Current.CancelAll();
        AuthenticationService.LogOut();
        TourCacheService.ClearCachedInMemoryTourData();
        ShowLogOut = false;
        ShowChangePin = false;
        IsLoggedOut = true;
        HeaderViewModel.HideLogOut = IsLoggedOut;
        Navigation.Refresh();
    }

    /// <summary>
    /// Closes both dialogs, so the close icon and Cancel in either window dismiss whichever is
    /// open.
    /// </summary>
    private void HideLogOut()
    {
        ShowLogOut = false;
        ShowChangePin = false;
    }

    /// <summary>
    /// Called by Login on success and clears pending local notifications first, as sign-out does.
    /// </summary>
    private void OnLoggedIn()
    {
        LocalNotificationCenter.Current.ClearAll();
        LocalNotificationCenter.Current.CancelAll();
        IsLoggedOut = false;
        HeaderViewModel.HideLogOut = IsLoggedOut;
    }

    /// <summary>
    /// Wraps the page in a CascadingValue of this layout, so descendants can take the instance as a
    /// cascading parameter and call its public members. The sequence numbers in this and RenderPage
    /// are fixed literals that Blazor uses for diffing, so they must stay unique and in order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<MainLayout>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)RenderPage);
        builder.CloseComponent();
    }

    private void RenderPage(RenderTreeBuilder builder)
    {
        // The header and grid appear only for a signed-in, non-modal page.
        var showChrome = !IsModal && !IsLoggedOut;

        builder.OpenElement(3, "div");
        // When chrome is hidden this yields "page " with a trailing space rather than dropping the
        // attribute.
        builder.AddAttribute(4, "class", "page " + (showChrome ? "page-grid" : null));
        builder.AddAttribute(5, ScopeId);

        if (IsQaSession)
        {
            builder.OpenComponent<QaSessionBadge>(6);
            builder.AddComponentParameter(7, "ViewModel", QaSessionViewModel);
            builder.CloseComponent();
        }

        if (showChrome)
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "page__header");
            builder.AddAttribute(10, ScopeId);
            builder.OpenComponent<Header>(11);
            builder.AddComponentParameter(12, "ViewModel", HeaderViewModel);
            builder.CloseComponent();
            builder.CloseElement();
        }

        // Only one content branch renders, in this priority: loader, then expiry notice, then
        // login, then the signed-in shell. For example, a signed-out user with an unacknowledged
        // expiry sees the notice before the login screen.
        if (IsBusy)
        {
            builder.OpenComponent<FlavorLoader>(13);
            builder.AddComponentParameter(14, "IsBusy", IsBusy);
            builder.AddComponentParameter(15, "Flavor", CurrentFlavor);
            builder.CloseComponent();
        }
        else if (BuildExpirationDate.HasValue && (!AppVersionExpirationAcknowledged || BuildExpirationDate.Value < DateTime.Now))
        {
            builder.OpenComponent<VersionExpirationNotice>(16);
            builder.AddComponentParameter(17, "ExpirationDateTime", BuildExpirationDate);
            builder.AddComponentParameter(18, "SkipCallback", EventCallback.Factory.Create(this, HandleVersionExpirationSkipCallback));
            builder.AddComponentParameter(19, "Flavor", CurrentFlavor);
            // Starting a QA session from the notice or login only sets the flag, and the setter
            // re-renders to show the badge.
            builder.AddComponentParameter(20, "QaSessionStarted", EventCallback.Factory.Create(this, () => { IsQaSession = true; }));
            builder.CloseComponent();
        }
        else if (IsLoggedOut)
        {
            builder.OpenComponent<Login>(21);
            builder.AddComponentParameter(22, "LoggedIn", EventCallback.Factory.Create(this, OnLoggedIn));
            builder.AddComponentParameter(23, "QaSessionStarted", EventCallback.Factory.Create(this, () => { IsQaSession = true; }));
            builder.CloseComponent();
        }
        else
        {
            // In modal mode the sidebar is left out and main gets the modalMain class.
            if (!IsModal)
            {
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "page__sidebar");
                builder.AddAttribute(26, ScopeId);
                builder.OpenComponent<NavMenu>(27);
                builder.AddComponentParameter(28, "ShowTours", ShowTours);
                builder.AddComponentParameter(29, "DraftIncidentsCount", DraftIncidentsCount);
                // These callbacks let NavMenu push updated draft counts back into the layout.
                builder.AddComponentParameter(30, "DraftIncidentsCountChanged", EventCallback.Factory.Create<int>(this, count => { DraftIncidentsCount = count; }));
                builder.AddComponentParameter(31, "DraftVisitsCount", DraftVisitsCount);
                builder.AddComponentParameter(32, "DraftVisitsCountChanged", EventCallback.Factory.Create<int>(this, count => { DraftVisitsCount = count; }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(33, "main");
            builder.AddAttribute(34, "class", IsModal ? "modalMain" : null);
            builder.AddAttribute(35, ScopeId);
            // The offline banner takes priority over the tour-updating banner, and in modal mode
            // the offline banner is suppressed, so only the tour banner can show.
            if (!IsModal && !ConnectivityService.IsConnected)
            {
                builder.OpenComponent<OfflineBanner>(36);
                builder.CloseComponent();
            }
            else if (IsUpdatingTour)
            {
                builder.AddMarkupContent(37, "<div class=\"bg-info text-center py-3\" b-k75l21ktm8>Updating Tours</div>");
            }
            // The routed page body renders after any banner inside main.
            builder.AddContent(38, Body);
            builder.CloseElement();
        }

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "custom-notification-parent");
        builder.AddAttribute(41, ScopeId);
        builder.OpenComponent<TelerikNotification>(42);
        builder.AddComponentParameter(43, "HorizontalPosition", NotificationHorizontalPosition.Center);
        builder.AddComponentParameter(44, "Class", "toastNotification");
        // Captures the notification component so DialogService_ToastCalled can show toasts through
        // it.
        builder.AddComponentReferenceCapture(45, reference => NotificationReference = (TelerikNotification)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(46, "\r\n    ");
        // Sign-out confirmation window, shown while ShowLogOut is true, which the header's
        // LoggedOut callback sets.
        builder.OpenComponent<TelerikWindow>(47);
        builder.AddComponentParameter(48, "Modal", true);
        builder.AddComponentParameter(49, "Visible", ShowLogOut);
        builder.AddComponentParameter(50, "Width", "90%");
        builder.AddComponentParameter(51, "MaxWidth", "500px");
        builder.AddComponentParameter(52, "WindowContent", (RenderFragment)(content =>
        {
            content.OpenElement(53, "div");
            content.AddAttribute(54, "class", "containerPage h-auto");
            content.AddAttribute(55, ScopeId);
            content.OpenElement(56, "div");
            content.AddAttribute(57, "class", "row");
            content.AddAttribute(58, ScopeId);
            content.OpenElement(59, "div");
            content.AddAttribute(60, "class", "w-100 pb-2");
            content.AddAttribute(61, ScopeId);
            content.AddMarkupContent(62, "<h4 class=\"fs-5 k-float-left fw-bold\" b-k75l21ktm8>Sign out</h4>\r\n                        ");
            content.OpenElement(63, "img");
            content.AddAttribute(64, "class", "float-end");
            content.AddAttribute(65, "src", "/images/times.svg");
            content.AddAttribute(66, "style", "height: 20px;");
            // Plain onclick handler; Blazor still re-renders this component afterwards, so the
            // closed window takes effect.
            content.AddAttribute(67, "onclick", new Action(HideLogOut));
            content.AddAttribute(68, ScopeId);
            content.CloseElement();
            content.CloseElement();
            content.AddMarkupContent(69, "\r\n                    ");
            content.AddMarkupContent(70, "<label b-k75l21ktm8>Are you sure you want to sign out?</label>\r\n                    ");
            content.AddMarkupContent(71, "<label class=\"pt-1\" b-k75l21ktm8>You'll need to sign again with a PIN.</label>\r\n                    ");
            content.OpenElement(72, "div");
            content.AddAttribute(73, "class", "w-100 pt-4");
            content.AddAttribute(74, ScopeId);
            content.OpenComponent<Button>(75);
            content.AddComponentParameter(76, "Class", "btn-primary h-100 float-end");
            // Continue performs the full sign-out in OnLoggedOut.
            content.AddComponentParameter(77, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLoggedOut));
            content.AddComponentParameter(78, "ChildContent", (RenderFragment)(label => label.AddContent(79, "Continue")));
            content.CloseComponent();
            content.AddMarkupContent(80, "\r\n                        ");
            content.OpenComponent<Button>(81);
            content.AddComponentParameter(82, "Class", "btn-tertiary fw-bold me-4 h-100 w-25 float-end");
            content.AddComponentParameter(83, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HideLogOut));
            content.AddComponentParameter(84, "ChildContent", (RenderFragment)(label => label.AddContent(85, "Cancel")));
            content.CloseComponent();
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(86, "\r\n    ");
        // Change-PIN confirmation window, shown while ShowChangePin is set through
        // DoShowChangePin.
        builder.OpenComponent<TelerikWindow>(87);
        builder.AddComponentParameter(88, "Modal", true);
        builder.AddComponentParameter(89, "Visible", ShowChangePin);
        builder.AddComponentParameter(90, "Width", "90%");
        builder.AddComponentParameter(91, "MaxWidth", "500px");
        builder.AddComponentParameter(92, "WindowContent", (RenderFragment)(content =>
        {
            content.OpenElement(93, "div");
            content.AddAttribute(94, "class", "containerPage h-auto");
            content.AddAttribute(95, ScopeId);
            content.OpenElement(96, "div");
            content.AddAttribute(97, "class", "row");
            content.AddAttribute(98, ScopeId);
            content.OpenElement(99, "div");
            content.AddAttribute(100, "class", "w-100 pb-2");
            content.AddAttribute(101, ScopeId);
            content.AddMarkupContent(102, "<h4 class=\"fs-5 k-float-left fw-bold\" b-k75l21ktm8>Change PIN</h4>\r\n                        ");
            content.OpenElement(103, "img");
            content.AddAttribute(104, "class", "float-end");
            content.AddAttribute(105, "src", "/images/times.svg");
            content.AddAttribute(106, "style", "height: 20px;");
            content.AddAttribute(107, "onclick", new Action(HideLogOut));
            content.AddAttribute(108, ScopeId);
            content.CloseElement();
            content.CloseElement();
            content.AddMarkupContent(109, "\r\n                    ");
            content.AddMarkupContent(110, "<label b-k75l21ktm8>Are you sure you want to change your PIN?</label>\r\n                    ");
            content.AddMarkupContent(111, "<label class=\"pt-1\" b-k75l21ktm8>You'll be signed out and will need to sign in again with a PIN.</label>\r\n                    ");
            content.OpenElement(112, "div");
            content.AddAttribute(113, "class", "w-100 pt-4");
            content.AddAttribute(114, ScopeId);
            content.OpenComponent<Button>(115);
            content.AddComponentParameter(116, "Class", "btn-primary h-100 float-end");
            // Continue here signs the user out as well, using the same OnLoggedOut path as the
            // sign-out window.
            content.AddComponentParameter(117, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLoggedOut));
            content.AddComponentParameter(118, "ChildContent", (RenderFragment)(label => label.AddContent(119, "Continue")));
            content.CloseComponent();
            content.AddMarkupContent(120, "\r\n                        ");
            content.OpenComponent<Button>(121);
            content.AddComponentParameter(122, "Class", "fw-bold me-4 k-float-left bg-white text-dark h-100 w-25 float-end");
            // Cancel closes both dialogs through HideLogOut.
            content.AddComponentParameter(123, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HideLogOut));
            content.AddComponentParameter(124, "ChildContent", (RenderFragment)(label => label.AddContent(125, "Cancel")));
            content.CloseComponent();
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
