/*
 * Builds a dynamic incident form from the client template found through the guard's PIN info. The
 * questions come either from the template's top-level items, with the tour route and checkpoint
 * parameters filled in, or from a saved local draft. The list is then split into two display
 * columns. Photo handlers pass the work to ViewModel and re-render. Both save paths first validate
 * the questions. A draft save stores the questions and files on the device. A full save sends a
 * CreateIncidentRequest and either puts server errors on the matching questions or clears the form
 * and the draft and closes the modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Qualavo.Mobile.Api.Contract.Incident;
using Qualavo.Mobile.Questions.Models;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.ViewModels;

namespace Qualavo.Mobile.Shared;
#nullable enable

public partial class  IncidentReport : Qualavo.Mobile.BaseViewModel
{

    /// <summary>
    /// The one list used for validation, request building, draft saving and the column split. The
    /// column lists are copies taken from it.
    /// </summary>
    public ObservableCollection<ITagQuestion> Questions
    {
        get;
        set;
    } = new();

    public IEnumerable<ITagQuestion> LeftColumnQuestions
    {
        get;
        set;
    } = new List<ITagQuestion>();

    public IEnumerable<ITagQuestion> RightColumnQuestions
    {
        get;
        set;
    } = new List<ITagQuestion>();

    public string LocationName
    {
        get;
        set;
    } = null!;

    public string LocationAddress
    {
        get;
        set;
    } = null!;

    public string StreetAddress
    {
        get;
        set;
    } = null!;

    /// <summary>
    /// Pass a method to this parameter to close the modal
    /// </summary>
    [Parameter]
    public EventCallback CloseModal
    {
        get;
        set;
    }

    /// <summary>
    /// Pass the RouteId to this parameter to set the tour route on the incident
    /// </summary>
    [Parameter]
    public Guid? TourRouteId
    {
        get;
        set;
    }
    /// <summary>
    /// Pass the CheckpointId to this parameter to set the checkpoint on the incident
    /// </summary>
    [Parameter]
    public Guid? CheckpointId
    {
        get;
        set;
    }


    public bool ShowCameraMenu
    {
        get;
        set;
    }

    /// <summary>
    /// Pass a view model
    /// </summary>
    [Inject]
    public IncidentReportViewModel ViewModel
    {
        get;
        set;
    } = null!;

    protected override async Task OnInitializedAsync()
    {
        await RefreshData();
        await base.OnInitializedAsync();
    }

    private async Task RefreshData()
    {
        try
        {
            IsBusy = true;

            var pinInfo = await GuardInfoService.GetPinInfoAsync(forceReload: false);
            // No PIN info means no template, so that case falls to the connectivity toast below.
            var template = pinInfo is null
                ? null
                : await GuardInfoService.GetIncidentTemplate(pinInfo.ClientId);

            if (template is not null)
            {
                LocationName = pinInfo?.LocationAddress;
                StreetAddress = pinInfo?.AddressLine1;
                LocationAddress = pinInfo?.AddressLine2;

                var incidentDraft = GuardInfoService.GetIncidentDraft();
                if (incidentDraft is null)
                {
                    // select top level (no parent) questions and only show _non-hidden_ (i.e. not filtered out) attributes on the screen
                    var questions = DynamicQuestionService.GetQuestions(
                        template.Items.Where(i =>
                            i.Requirements is null || !i.Requirements.Any()),
                        false);

                    // check for associated tour route
                    if (questions.Any(q => q is AssociatedTourTagQuestion))
                    {
                        if (TourRouteId is not null)
                        {
                            // The Any check above guarantees this finds a question. The answer is
                            // replaced with one that holds only the passed route.
                            var tourRoute = questions.OfType<AssociatedTourTagQuestion>().FirstOrDefault();
                            tourRoute.Answer.Value = new AssociatedTourCheckpoints
                            {
                                TourId = TourRouteId.Value
                            };

                            if (CheckpointId is not null)
                            {
                                // A passed checkpoint becomes the only selected checkpoint on that
                                // route.
                                tourRoute.Answer.Value.CheckpointIds = [CheckpointId.Value];
                            }
                        }
                    }

                    this.Questions = questions;
                }
                else
                {
                    // Files are restored from the draft, and Questions is not rebuilt from the
                    // template here. The column split below uses whatever Questions holds after
                    // the mapping.
                    ViewModel.Files = new(incidentDraft.IncidentFiles);
                    Mapper.Map(incidentDraft, this);
                }

                // The left column takes the extra item when the count is odd: 5 questions give
                // Ceiling(2.5) = 3 on the left and 2 on the right, and 0 questions leave both
                // columns empty.
                var columnSplit = (int)Math.Ceiling((double)Questions.Count / 2);
                LeftColumnQuestions = Questions
                    .Take(columnSplit)
                    .ToList();
                RightColumnQuestions = Questions
                    .Skip(columnSplit)
                    .ToList();
            }
            else
            {
                DialogService.Toast(
                    "There was an error loading incident fields. Please check your internet connection, log out, and try again.");
            }
        }
        catch (Exception ex)
        {
            // Any failure while loading leaves the form as it was, and IsBusy is still reset in
            // the finally block.
            Logger.LogAdaptive(ex, "Failed to load incident categories. {message}", ex.Message);
            DialogService.Toast(
                "There was an error loading incident categories. Please check your internet connection, log out, and try again.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    public async Task TakePhoto()
    {
        try
        {
            // StateHasChanged is called after the ViewModel changes its photo files, so the photo
            // list reflects them.
            await ViewModel.TakePhoto();
            StateHasChanged();
        }
        catch (PermissionException pEx)
        {
            Logger.LogWarning(pEx, "Failed to take photo. {message}", pEx.Message);
            DialogService.Toast("Please grant camera access in your device settings.");
        }
        catch (Exception ex)
        {
            Logger.LogAdaptive(ex, "Failed to take photo. {message}", ex.Message);
            DialogService.Toast("There was an error taking a photo. Please try again.");
        }
    }

    public async Task SelectPhoto()
    {
        try
        {
            await ViewModel.SelectPhoto();
            StateHasChanged();
        }
        catch (Exception ex)
        {
            Logger.LogAdaptive(ex, "Failed to select photo. {message}", ex.Message);
            DialogService.Toast("There was an error selecting a photo. Please try again.");
        }

    }

    private void RemoveImage(string internalId)
    {
        // Removes a photo from the ViewModel by its internal id, then re-renders so the thumbnail
        // disappears.
        ViewModel.RemovePhoto(internalId);
        StateHasChanged();
    }

    private async Task SaveIncidentDraft()
    {
        try
        {
            // Invalid answers end the save before IsBusy is set and before anything is stored.
            var proceed = DynamicQuestionService.ValidateQuestions(Questions);
            if (!proceed)
            {
                return;
            }

            IsBusy = true;

            var incidentRequest = new CreateIncidentRequest
            {
                Fields = []
            };

            foreach (var question in Questions)
            {

                incidentRequest.Fields
                    .Add(new CreateIncidentRequest.Field
                    {
                        Key = question.Key,
                        Label = question.QuestionText,
                        Value = question.AnswerValue,
                        Type = question.InputType
                    });
            }

            incidentRequest.Type = Questions?.OfType<IncidentTypeTagQuestion>().FirstOrDefault()?.Answer?.Value?.IncidentTypeId;

            // Stores the questions and files locally. While this draft exists, the tours page
            // sends the guard to the incident form when it opens.
            GuardInfoService.SaveIncidentDraft(new IncidentDraft(Questions, ViewModel.Files));

            DialogService.Toast(
                "A draft of your incident was saved. Please submit the incident when connectivity is restored.");

            await CloseModal.InvokeAsync(this);
        }
        catch (Exception ex)
        {
            Logger.LogAdaptive(ex, "Failed to save incident. {message}", ex.Message);
            DialogService.Toast(
                "There was an error saving your incident. Please check your internet connection, log out, and try again.");
        }
        finally
        {
            IsBusy = false;
        }

    }

    private async Task SaveIncident()
    {
        try
        {
            var proceed = DynamicQuestionService.ValidateQuestions(Questions);
            if (!proceed)
            {
                return;
            }

            IsBusy = true;

            var incidentRequest = new CreateIncidentRequest
            {
                Fields = new()
            };

            foreach (var question in Questions)
            {
                incidentRequest.Fields
                    .Add(new CreateIncidentRequest.Field
                    {
                        Key = question.Key,
                        Label = question.QuestionText,
                        Value = question.AnswerValue,
                        Type = question.InputType
                    });
            }

            incidentRequest.Type = Questions?.OfType<IncidentTypeTagQuestion>()?.FirstOrDefault()?.Answer?.Value?.IncidentTypeId;

            // A null or empty result means success. Otherwise each entry pairs a question key with
            // an error message.
            var incidentResult = await GuardInfoService.SaveIncident(incidentRequest, ViewModel.Files);

            if (incidentResult is not null && incidentResult.Any())
            {
                // Keyed errors go on the question with the same key. A key that matches no
                // question is dropped.
                foreach (var error in incidentResult.Where(e => !string.IsNullOrWhiteSpace(e.Key)))
                {
                    Questions?.FirstOrDefault(q => q.Key == error.Key)?.AddError(error.Value);
                }

                // Only the first error without a key is shown. If every error has a key, a general
                // "check your answers" toast is shown instead.
                var unhandledError = incidentResult.Where(e => string.IsNullOrWhiteSpace(e.Key))
                    .Select(e => e.Value)
                    .FirstOrDefault();

                if (!string.IsNullOrWhiteSpace(unhandledError))
                {
                    DialogService.Toast($"There was an error saving your incident: {unhandledError}");
                }
                else
                {
                    DialogService.Toast(
                        $"There was an error saving your incident. Please check your answers and try again");
                }
            }
            else
            {
                // Runs only after a save with no errors. It resets the form, clears the stored
                // draft and closes the modal.
                ClearIncident();

                DialogService.Toast($"Your incident was saved successfully");

                await CloseModal.InvokeAsync(this);
            }
        }
        catch (Exception ex)
        {
            Logger.LogAdaptive(ex, "Failed to save incident. {message}", ex.Message);
            DialogService.Toast(
                "There was an error saving your incident. Please check your internet connection, log out, and try again.");
        }
        finally
        {
            IsBusy = false;
        }

    }

    private void ClearIncident()
    {
        // Photos are cleared only when the question reset reports success.
        var proceed = DynamicQuestionService.ResetQuestions(Questions);
        if (proceed)
        {
            ViewModel.Files.Clear();
        }

        // The stored draft is cleared either way, so the tours page no longer sends the guard back
        // to the incident form.
        GuardInfoService.SaveIncidentDraft(null);

        CloseModal.InvokeAsync();
    }
}
