/*
 * Records a supervisor's site visit: on load it fills location labels from the guard's pin info,
 * restores any saved draft into eight validatable fields and attaches their rules. The form is
 * built by hand in BuildRenderTree, and each input writes back into its field through
 * AddValueBinding. When online, Report Visit validates, maps the page to a ManagerVisit and sends
 * it through GuardInfoService. When offline, Save Draft validates and stores the same mapped
 * object as a draft instead. Rules must be attached after the draft is mapped, since any field
 * objects the mapping assigns would not carry rules added earlier.
 */
using System.Linq.Expressions;
using AutoMapper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Shared;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Shared.Validators;
using Qualavo.Mobile.Shared.Validators.Rules;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Pages;

[Route("/visit")]
public class SupervisorVisitPage : BaseViewModel
{
    private ValidatableObject<string> _supervisorName = new();
    /// <summary>
    /// Option lists for the three drop-downs; the chosen string itself becomes the field's Value,
    /// so these texts are what gets mapped and saved.
    /// </summary>
    private string[] _officerAppearances =
    {
        "Unsatisfactory", "Needs Improvement", "Acceptable", "Excellent"
    };

    private string[] _officerPoKnowledges =
    {
        "Unfamiliar", "Basic Knowledge", "Proficient Knowledge"
    };

    private string[] _officerReportingKnowledges =
    {
        "Unfamiliar", "Basic Knowledge", "Proficient Knowledge"
    };

    /// <summary>
    /// Unlike the other fields, the phone starts with an empty string Value; the draft-restore
    /// fallback recreates it the same way.
    /// </summary>
    private ValidatableObject<string> _callbackPhoneNumber = new() { Value = string.Empty };
    private ValidatableObject<string> _storeManagerName = new();
    private ValidatableObject<string> _issuesDiscussed = new();
    private ValidatableObject<string> _officerAppearance = new();
    private ValidatableObject<string> _officerPoKnowledge = new();
    private ValidatableObject<string> _officerReportingKnowledge = new();
    private ValidatableObject<string> _summary = new();
    /// <summary>
    /// Display-only location text; never validated and only shown as labels.
    /// </summary>
    private string _locationName;
    private string _locationAddress;

    [Inject] private IConnectivityService ConnectivityService { get; set; }
    [Inject] private IMapper Mapper { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private ILogger<SupervisorVisitPage> Logger { get; set; }
    [Inject] private IGuardInfoService GuardInfoService { get; set; }
    
    /// <summary>
    /// Each property setter skips SetProperty when Equals reports the incoming object equal to the
    /// current one, so reassigning the same object raises no change notification.
    /// </summary>
    public ValidatableObject<string> SupervisorName
    {
        get => _supervisorName;
        set
        {
            if (Equals(_supervisorName, value))
            {
                return;
            }

            _supervisorName = value;
            SetProperty(nameof(SupervisorName));
        }
    }

    public ValidatableObject<string> CallbackPhoneNumber
    {
        get => _callbackPhoneNumber;
        set
        {
            if (Equals(_callbackPhoneNumber, value))
            {
                return;
            }

            _callbackPhoneNumber = value;
            SetProperty(nameof(CallbackPhoneNumber));
        }
    }

    public ValidatableObject<string> StoreManagerName
    {
        get => _storeManagerName;
        set
        {
            if (Equals(_storeManagerName, value))
            {
                return;
            }

            _storeManagerName = value;
            SetProperty(nameof(StoreManagerName));
        }
    }

    public ValidatableObject<string> IssuesDiscussed
    {
        get => _issuesDiscussed;
        set
        {
            if (Equals(_issuesDiscussed, value))
            {
                return;
            }

            _issuesDiscussed = value; 
            SetProperty(nameof(IssuesDiscussed));
        }
    }

    public ValidatableObject<string> OfficerAppearance
    {
        get => _officerAppearance;
        set
        {
            if (Equals(_officerAppearance, value))
            {
                return;
            }

            _officerAppearance = value;
            SetProperty(nameof(OfficerAppearance));
        }
    }

    public ValidatableObject<string> OfficerPoKnowledge
    {
        get => _officerPoKnowledge;
        set
        {
            if (Equals(_officerPoKnowledge, value))
            {
                return;
            }

            _officerPoKnowledge = value;
            SetProperty(nameof(OfficerPoKnowledge));
        }
    }

    public ValidatableObject<string> OfficerReportingKnowledge
    {
        get => _officerReportingKnowledge;
        set
        {
            if (Equals(_officerReportingKnowledge, value))
            {
                return;
            }

            _officerReportingKnowledge = value;
            SetProperty(nameof(OfficerReportingKnowledge));
        }
    }

    public ValidatableObject<string> Summary
    {
        get => _summary;
        set
        {
            if (Equals(_summary, value))
            {
                return;
            }

            _summary = value;
            SetProperty(nameof(Summary));
        }
    }

    /// <summary>
    /// Private, like LocationAddress, so only this page sets it; string.Equals treats two nulls as
    /// equal, so a repeated null assignment also skips the notification.
    /// </summary>
    private string LocationName
    {
        get => _locationName;
        set
        {
            if (string.Equals(_locationName, value))
            {
                return;
            }

            _locationName = value;
            SetProperty(nameof(LocationName));
        }
    }

    private string LocationAddress
    {
        get => _locationAddress;
        set 
        {
            if (string.Equals(_locationAddress, value))
            {
                return;
            }

            _locationAddress = value;
            SetProperty(nameof(LocationAddress));
        }
    }

    /// <summary>
    /// Any exception from loading pin info, mapping the draft or adding rules is logged and shown
    /// as a dialog. The base initializer and the timing log still run afterwards.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var pageLoadStopwatch = System.Diagnostics.Stopwatch.StartNew();
        Logger.LogDebug("{page} initializing", GetType().Name);
        try
        {
            // Busy makes BuildRenderTree show only the title and spinner until the finally block
            // clears it.
            IsBusy = true;

            var pinInfo = await GuardInfoService.GetPinInfoAsync();
            // A null pin info leaves both labels null, which render as empty text.
            LocationName = pinInfo?.LocationAddress;
            LocationAddress = pinInfo?.AddressLine2;

            var visit = GuardInfoService.GetManagerVisitDraft();
            if (visit is not null)
            {
                // Copies the stored draft onto this page's properties; the lines after it replace
                // any property left null so AddValidations and rendering never dereference a null
                // field.
                Mapper.Map(visit, this);
                SupervisorName ??= new ValidatableObject<string>();
                CallbackPhoneNumber ??= new ValidatableObject<string> { Value = string.Empty };
                StoreManagerName ??= new ValidatableObject<string>();
                IssuesDiscussed ??= new ValidatableObject<string>();
                OfficerAppearance ??= new ValidatableObject<string>();
                OfficerPoKnowledge ??= new ValidatableObject<string>();
                OfficerReportingKnowledge ??= new ValidatableObject<string>();
                Summary ??= new ValidatableObject<string>();
            }
            
            // AddValidations appends to each field's rule list, so calling it a second time would
            // attach every rule twice.
            AddValidations();
        }
        catch (Exception ex)
        {
            Logger.LogAdaptive(ex, "Failed to initialize supervisor visit. {message}", ex.Message);
            await DialogService.ErrorAlertAsync("There was an error initializing your visit. Please check your internet connection, log out, and try again.");
        }
        finally
        {
            IsBusy = false;
        }
        await base.OnInitializedAsync();
        Logger.LogDebug("{page} initialization took {ms}ms", GetType().Name, pageLoadStopwatch.ElapsedMilliseconds);
    }

    public void AddValidations()
    {
        SupervisorName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please enter your name" });
        
        CallbackPhoneNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please enter a valid callback phone number" });
        // Both phone rules share one message, so an empty number and a malformed one show the same
        // error.
        CallbackPhoneNumber.Validations.Add(new PhoneNumberValidationRule<string> { ValidationMessage = "Please enter a valid callback phone number" });

        StoreManagerName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please enter the store manager name" });
        
        IssuesDiscussed.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please enter the issues discussed" });
        
        OfficerAppearance.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please select the officer appearance description" });
        
        OfficerPoKnowledge.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please select the officer post order knowledge description" });
        
        OfficerReportingKnowledge.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please select the officer reporting knowledge description" });
        
        Summary.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please enter the visit summary" });
    }
    
    /// <summary>
    /// Validation runs before IsBusy is set, so a failed check leaves the form on screen with its
    /// errors. The finally block always clears IsBusy.
    /// </summary>
    private async Task SubmitVisit()
    {
        try
        {
            if (Validate())
            {
                IsBusy = true;
                var visit = Mapper.Map<ManagerVisit>(this);
                var errorMessage = await GuardInfoService.SaveManagerVisit(visit);

                // A non-blank message from the service means the save failed; returning here skips
                // ClearVisit, so the user's answers stay in place for a retry.
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    await DialogService.ErrorAlertAsync("There was an error saving your visit: " + errorMessage);
                    return;
                }

                // Success empties every field and drops the stored draft.
                ClearVisit();
                DialogService.Toast("Your visit was saved successfully");
            }
        }
        catch (Exception ex)
        {
            Logger.LogAdaptive(ex, "Failed to save supervisor visit. {message}", ex.Message);
            await DialogService.ErrorAlertAsync("There was an error saving your visit. Please check your internet connection, log out, and try again.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Requires the same full validation as submitting, so an incomplete form cannot be kept as a
    /// draft; nothing here sets IsBusy, the finally only resets it.
    /// </summary>
    private async Task SaveVisitDraft()
    {
        try
        {
            if (Validate())
            {
                var visit = Mapper.Map<ManagerVisit>(this);
                GuardInfoService.SaveManagerVisitDraft(visit);
                DialogService.Toast("A draft of your visit was saved. Please submit the visit when connectivity is restored.");
            }
        }
        catch (Exception ex)
        {
            Logger.LogAdaptive(ex, "Failed to save supervisor visit draft. {message}", ex.Message);
            await DialogService.ErrorAlertAsync("There was an error saving your visit draft. Please try again.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Each field is validated into its own variable before combining. A single &amp;&amp; chain
    /// would stop at the first failure, so later fields would keep stale error state. For example,
    /// with an empty name and empty summary, both must run to show both messages.
    /// </summary>
    private bool Validate()
    {
        bool isSupervisorNameValid = SupervisorName.Validate();
        bool isCallbackPhoneNumberValid = CallbackPhoneNumber.Validate();
        bool isStoreManagerName = StoreManagerName.Validate();
        bool isIssuesDiscussed = IssuesDiscussed.Validate();
        bool isOfficerAppearance = OfficerAppearance.Validate();
        bool isOfficerPoKnowledge = OfficerPoKnowledge.Validate();
        bool isOfficerReportingKnowledge = OfficerReportingKnowledge.Validate();
        bool isSummary = Summary.Validate();

        return isSupervisorNameValid && isCallbackPhoneNumberValid && isStoreManagerName && isIssuesDiscussed &&
               isOfficerAppearance && isOfficerPoKnowledge && isOfficerReportingKnowledge && isSummary;
    }

    /// <summary>
    /// Shared by a successful submit and the Cancel button; the chained assignment sets all eight
    /// Values to an empty string, then passes null as the stored draft.
    /// </summary>
    private void ClearVisit()
    {
        SupervisorName.Value = CallbackPhoneNumber.Value = StoreManagerName.Value = IssuesDiscussed.Value = OfficerAppearance.Value = OfficerPoKnowledge.Value = OfficerReportingKnowledge.Value = Summary.Value = string.Empty;
        GuardInfoService.SaveManagerVisitDraft(null);
    }

    /// <summary>
    /// Sequence numbers are fixed literals tied to their position in this method, so Blazor's diff
    /// can match frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "QUALAVO- Visit")));
        builder.CloseComponent();

        // Returning early while busy renders only the title and spinner, so no input is bound
        // during loading or saving.
        if (IsBusy)
        {
            builder.OpenComponent<Spinner>(3);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "containerPage supervisorVisitPage");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row dataForm");
        builder.AddMarkupContent(8, "<label class=\"fw-bold mb-2\" style=\"border-bottom: 1px solid #EFEFEF;\">Supervisor Visit</label>\r\n<div class=\"px-2\"></div>\r\n");
        builder.AddMarkupContent(9, "<label class=\"fw-bold mt-2 mb-1\">Location</label>\r\n");

        builder.OpenElement(10, "label");
        builder.AddAttribute(11, "class", "fs-14");
        builder.AddContent(12, LocationName);
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n");

        builder.OpenElement(14, "label");
        builder.AddAttribute(15, "class", "mb-3 fs-14");
        builder.AddContent(16, LocationAddress);
        builder.CloseElement();
        builder.AddMarkupContent(17, "\r\n");

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "question-container");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "left-column");
        // AddQuestion opens a region per call, so 22 to 25 and 28 to 31 are the only outer
        // sequence numbers used and each question's inner numbering restarts at 0.
        AddQuestion(builder, 22, "Your Name", SupervisorName, AddTextBox);
        AddQuestion(builder, 23, "Callback Number", CallbackPhoneNumber, AddMaskedTextBox);
        AddQuestion(builder, 24, "Manager Name", StoreManagerName, AddTextBox);
        AddQuestion(builder, 25, "Issues Discussed with Store Manager", IssuesDiscussed, AddTextBox);
        builder.CloseElement();

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "right-column");
        // The lambdas adapt AddDropDown's extra option array to the two-argument input builder
        // that AddQuestion expects.
        AddQuestion(builder, 28, "Officer's Appearance", OfficerAppearance,
            (questionBuilder, field) => AddDropDown(questionBuilder, field, _officerAppearances));
        AddQuestion(builder, 29, "Officer's Knowledge of Post Orders", OfficerPoKnowledge,
            (questionBuilder, field) => AddDropDown(questionBuilder, field, _officerPoKnowledges));
        AddQuestion(builder, 30, "Officer's Knowledge of Reporting an Incident", OfficerReportingKnowledge,
            (questionBuilder, field) => AddDropDown(questionBuilder, field, _officerReportingKnowledges));
        AddQuestion(builder, 31, "Visit Summary", Summary, AddTextArea);
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "w-100 pt-3");
        // Visibility follows connectivity at render time: Save Draft shows only while offline,
        // Report Visit only while online. Cancel passes null and so never sets Visible.
        AddButton(builder, 34, "btn-primary float-end fs-2",
            EventCallback.Factory.Create<MouseEventArgs>(this, SaveVisitDraft), !ConnectivityService.IsConnected, "Save Draft");
        AddButton(builder, 35, "btn-primary float-end fs-2",
            EventCallback.Factory.Create<MouseEventArgs>(this, SubmitVisit), ConnectivityService.IsConnected, "Report Visit");
        AddButton(builder, 36, "btn-secondary float-end me-2 fs-6",
            EventCallback.Factory.Create<MouseEventArgs>(this, ClearVisit), null, "Cancel");
        builder.CloseElement();

        // These two closes end the row dataForm div and the outer containerPage div.
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Emits one question block: a div whose class gains " answered" once Value has non-whitespace
    /// text, so it reads "question" or "question answered". It also holds the label text, the input
    /// from addInput and, when the field is invalid, its first error.
    /// </summary>
    private void AddQuestion(RenderTreeBuilder builder, int sequence, string question, ValidatableObject<string> field,
        Action<RenderTreeBuilder, ValidatableObject<string>> addInput)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "question" + (string.IsNullOrWhiteSpace(field.Value) ? "" : " answered"));
        builder.AddContent(2, question);

        // The nested region lets each input builder number its frames from 0 without clashing with
        // this block's own 0 to 7.
        builder.OpenRegion(3);
        addInput(builder, field);
        builder.CloseRegion();

        // The error label is rendered only after the field has been judged invalid, so untouched
        // fields show no error until Validate runs.
        if (!field.IsValid)
        {
            builder.OpenElement(4, "label");
            builder.AddAttribute(5, "class", "error");
            builder.AddMarkupContent(6, "<img class=\"me-1 align-top\" src=\"images/redX.svg\"> ");
            builder.AddContent(7, field.Errors?.FirstOrDefault());
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Gives "mt-2" for valid fields and "mt-2 error" for invalid ones, which every input builder
    /// uses.
    /// </summary>
    private static string InputClass(ValidatableObject<string> field) => field.IsValid ? "mt-2" : "mt-2 error";

    private void AddTextBox(RenderTreeBuilder builder, ValidatableObject<string> field)
    {
        builder.OpenComponent<TelerikTextBox>(0);
        builder.AddComponentParameter(1, "Class", InputClass(field));
        AddValueBinding(builder, 2, field);
        builder.CloseComponent();
    }

    private void AddMaskedTextBox(RenderTreeBuilder builder, ValidatableObject<string> field)
    {
        builder.OpenComponent<TelerikMaskedTextBox>(0);
        builder.AddComponentParameter(1, "Class", InputClass(field));
        // The mask groups ten digit slots as 3-3-4 with fixed hyphens.
        builder.AddComponentParameter(2, "Mask", "000-000-0000");
        AddValueBinding(builder, 3, field);
        builder.CloseComponent();
    }

    private void AddTextArea(RenderTreeBuilder builder, ValidatableObject<string> field)
    {
        builder.OpenComponent<TelerikTextArea>(0);
        builder.AddComponentParameter(1, "Class", InputClass(field));
        AddValueBinding(builder, 2, field);
        builder.CloseComponent();
    }

    private void AddDropDown(RenderTreeBuilder builder, ValidatableObject<string> field, string[] data)
    {
        builder.OpenComponent<TelerikDropDownList<string, string>>(0);
        builder.AddComponentParameter(1, "Class", InputClass(field));
        builder.AddComponentParameter(2, "Data", data);
        // The "Please select" placeholder is omitted while the field is invalid, so the drop-down
        // then shows no default text.
        if (field.IsValid)
        {
            builder.AddComponentParameter(3, "DefaultText", "Please select");
        }
        AddValueBinding(builder, 4, field);
        builder.CloseComponent();
    }

    private void AddValueBinding(RenderTreeBuilder builder, int sequence, ValidatableObject<string> field)
    {
        builder.AddComponentParameter(sequence, "Value", field.Value);
        // Creating the callback with this page as receiver makes Blazor re-render the page after
        // each edit, which refreshes the answered class.
        builder.AddComponentParameter(sequence + 1, "ValueChanged",
            EventCallback.Factory.Create<string>(this, new Action<string>(value => field.Value = value)));
        // The expression points at field.Value so the component can identify the bound value.
        builder.AddComponentParameter(sequence + 2, "ValueExpression", (Expression<Func<string>>)(() => field.Value));
    }

    /// <summary>
    /// visible is nullable so a caller can leave the component's Visible parameter unset; for
    /// example, Cancel passes null and keeps the default.
    /// </summary>
    private static void AddButton(RenderTreeBuilder builder, int sequence, string cssClass,
        EventCallback<MouseEventArgs> onClick, bool? visible, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TelerikButton>(0);
        builder.AddComponentParameter(1, "Class", cssClass);
        builder.AddComponentParameter(2, "OnClick", onClick);
        if (visible.HasValue)
        {
            builder.AddComponentParameter(3, "Visible", visible.Value);
        }
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
