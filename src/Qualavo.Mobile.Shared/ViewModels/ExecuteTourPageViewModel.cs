/*
 * Runs the execution of the tour held in the tour cache. Initialize loads that tour's route and
 * subscribes to navigation and background-task events, and Dispose removes those subscriptions. A
 * scanned code goes through ProcessTagContent and ValidateScannedTag to HandleScannedTag, which
 * records scan time, status and location on the matching route tag and syncs progress; a skip from
 * the tag list takes the same HandleScannedTag path with skipped set. SetActiveTag prepares the
 * shared QuestionModalVM, and TaskCompleted or SaveQuestions write its answers back through
 * UpdateQuestionDetails before syncing and reloading TourRoute from the cache. CompleteTour syncs
 * completion only when every route tag is completed; otherwise it lists the incomplete ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Qualavo.GuardTours.Contract.Extensions;
using Qualavo.GuardTours.Contract.Model;
using Qualavo.Mobile.Shared.Exceptions;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Models.Enums;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Tag = Qualavo.Mobile.Shared.Models.Tours.Tag;

namespace Qualavo.Mobile.Shared.ViewModels;

public partial class ExecuteTourPageViewModel : BaseConnectivityViewModel
{
    private readonly IDialogService _dialogService;
    private readonly IGeolocationService _geolocationService;
    private readonly NavigationManager _navigationManager;
    private readonly IStatusBarService _statusBarService;

    private readonly IToursService _toursService;
    private readonly IDataSyncService _dataSyncService;
    private readonly IBackgroundTaskService _backgroundTaskService;
    
    private readonly IMapper _mapper;
    private readonly ILogger<ExecuteTourPageViewModel> _logger;
    
    /// <summary>
    /// Start time passed to every sync call; Initialize takes it from the cached tour's actual
    /// start, or uses the current time when there is none.
    /// </summary>
    private DateTime _tourStart;
    
    /// <summary>
    /// Id of the tag an incident is reported against; it is null when ReportIncidentTapped receives
    /// a null tag.
    /// </summary>
    public Guid? IncidentCheckpointId
    {
        get => _incidentCheckpointId;
        set
        {
            if (_incidentCheckpointId == value)
                return;
            _incidentCheckpointId = value;
            OnPropertyChanged(nameof(IncidentCheckpointId));
        }
    }

    /// <summary>
    /// Route being executed; Initialize takes it from the cached active tour, and it is replaced
    /// with the cache's route after each successful task save.
    /// </summary>
    public TourRoute TourRoute
    {
        get => _tourRoute;
        set
        {
            if (Equals(_tourRoute, value))
                return;
            _tourRoute = value;
            OnPropertyChanged(nameof(TourRoute));
        }
    }

    /// <summary>
    /// A new object that AutoMapper builds from the tag passed to SetActiveTag, so it is matched
    /// back to route tags by Id plus first question Id or scan time, not by reference.
    /// </summary>
    public Tag ActiveTag
    {
        get => _activeTag;
        set
        {
            if (Equals(_activeTag, value)) return;
            _activeTag = value;
            OnPropertyChanged(nameof(ActiveTag));
        }
    }

    public bool IsQaSession
    {
        get => _isQaSession; 
        set
        {
            if (_isQaSession == value) return;
            _isQaSession = value;
            OnPropertyChanged(nameof(IsQaSession));
        }
    }

    /// <summary>
    /// Filled by CompleteTour and QaTagHandling with the route tags not yet completed, for the
    /// warning and scan-override views.
    /// </summary>
    public List<Tag> IncompleteTourCheckpoints
    {
        get => _incompleteTourCheckpoints;
        set
        {
            if (Equals(_incompleteTourCheckpoints, value)) return;
            _incompleteTourCheckpoints = value;
            OnPropertyChanged(nameof(IncompleteTourCheckpoints));
        }
    }

    /// <summary>
    /// Init-only and set once in the constructor; SetActiveTag fills it with the active tag's
    /// questions and UpdateQuestionDetails reads the answers from it.
    /// </summary>
    public QuestionModalViewModel QuestionModalVM
    {
        get => _questionModalVM;
        init
        {
            if (Equals(_questionModalVM, value)) return;
            _questionModalVM = value;
            OnPropertyChanged(nameof(QuestionModalVM));
        }
    }

    public BackgroundTasksModalViewModel BackgroundTasksModalViewModel
    {
        get => _backgroundTasksModalViewModel;
        init
        {
            if (Equals(_backgroundTasksModalViewModel, value)) return;
            _backgroundTasksModalViewModel = value;
            OnPropertyChanged(nameof(BackgroundTasksModalViewModel));
        }
    }

    private readonly QuestionModalViewModel _questionModalVM;
    private readonly BackgroundTasksModalViewModel _backgroundTasksModalViewModel;
    private readonly ITourCacheService _tourCacheService;
    private Guid? _incidentCheckpointId;
    private TourRoute _tourRoute;
    private Tag _activeTag;
    private bool _isQaSession;
    private List<Tag> _incompleteTourCheckpoints;

    // Visibility Properties
    [ObservableProperty] private bool _showNfcScanner;

    [ObservableProperty] private bool _showMenu;

    [ObservableProperty] private bool _completing;
    [ObservableProperty] private bool _showCompleteTags = true;
    [ObservableProperty] private bool _showIncompleteTags = true;

    // Visibility Properties
    [ObservableProperty] private bool _showTourMenu;

    [ObservableProperty] private bool _showIncidentModal;

    [ObservableProperty] private bool _showCompleteMessage;

    [ObservableProperty] private bool _isBackgroundTaskInProgress;

    [ObservableProperty] 
    private bool _backgroundTasksModalVisible;

    // Route Properties
    [ObservableProperty] private string _tourName;
    [ObservableProperty] private string _tourRouteId;
    [ObservableProperty] private string _tourId;
    [ObservableProperty] private string _expectedTourDate;
    [ObservableProperty] private bool _showScanOverrideModal;
    /// <summary>
    /// Set while BarcodeScanned processes a code, so scans arriving in the meantime are dropped.
    /// </summary>
    [ObservableProperty] private bool _isHandlingTag;
    /// <summary>
    /// Set to Warning when CompleteTour finds incomplete tags and to Success once completion has
    /// synced.
    /// </summary>
    [ObservableProperty] private TourCompletionType _tourCompletionType;

    public ExecuteTourPageViewModel(
        IDialogService dialogService,
        QuestionModalViewModel questionModalViewModel,
        BackgroundTasksModalViewModel backgroundTasksModalViewModel,
        IGeolocationService geolocationService,
        IStatusBarService statusBarService,
        IToursService toursService,
        IDataSyncService dataSyncService,
        IBackgroundTaskService backgroundTaskService,
        ApplicationStateService appStateService,
        NavigationManager navigationManager,
        ITourCacheService tourCacheService, 
        IConnectivityService connectivityService,
        IMapper mapper,
        ILogger<ExecuteTourPageViewModel> logger) : base(appStateService, connectivityService)
    {
        QuestionModalVM = questionModalViewModel;
        BackgroundTasksModalViewModel = backgroundTasksModalViewModel;
        _tourCacheService = tourCacheService;
        _dialogService = dialogService;
        _geolocationService = geolocationService;
        _navigationManager = navigationManager;
        _statusBarService = statusBarService;
        _toursService = toursService;
        _dataSyncService = dataSyncService;
        _backgroundTaskService = backgroundTaskService;
        _mapper = mapper;
        _logger = logger;
    }

    /// <summary>
    /// Stores the navigation arguments, loads the cached active tour and subscribes to events. With
    /// no active tour it navigates to the tour list without subscribing. ExpectedTourDate must be
    /// fourteen digits in yyyyMMddHHmmss form because SetMatchedExpectedTour parses it exactly. Any
    /// other form throws before the subscriptions and lands in the catch, which logs and alerts.
    /// IsBusy is cleared on every path.
    /// </summary>
    public async Task Initialize(string tourName, string tourRouteId, string tourId, string expectedTourDate, bool isQaSession)
    {
        base.Initialize();
            
        IsQaSession = isQaSession;
        TourName = tourName;
        TourRouteId = tourRouteId;
        TourId = tourId;
        ExpectedTourDate = expectedTourDate;

        try
        {
            // Fetch tour details
            var activeTour = _tourCacheService.ActiveTour;
            
            if (activeTour == null)
            {
                _navigationManager.NavigateTo("/tours");
                return;
            }

            TourRoute = activeTour.TourRoute;

            // A resumed tour whose tags are all completed shows the complete message at once; an
            // empty tag list also counts as complete because All returns true on an empty
            // sequence.
            ShowCompleteMessage = TourRoute?.Tags != null &&
                                  TourRoute.Tags.All(t => t.IsCompleted);

            // Tags with a blank location are only logged through a GeolocationNullException;
            // execution continues.
            if (TourRoute is {Tags: not null} && TourRoute.Tags.Any(t => string.IsNullOrWhiteSpace(t.Location)))
            {
                var message = $"Tour route {TourRoute?.TourRouteId} tour {TourRoute?.TourId} has empty lat long";
                _logger.LogError(new GeolocationNullException(message), "Tour route tags empty {message}", message);
            }
            
            SetMatchedExpectedTour();
            // A resumed tour keeps its original start time, and a fresh one starts now.
            _tourStart = activeTour.ActualTourStartDate ?? DateTime.Now;

            // Subscribed only after setup succeeds; Dispose removes these same three handlers.
            _navigationManager.LocationChanged += LocationChanged;
            _backgroundTaskService.TaskCompleted += HandleTaskCompleted;
            _backgroundTaskService.TaskProgressChanged += HandleTaskProgressChanged;
        }
        catch (Exception e)
        {
            // The route and expected-tour summary uses null-conditional access and an empty
            // fallback, so a null TourRoute or ExpectedTours gives empty fields rather than a
            // second exception inside the catch.
            _logger.LogError(e, "Failed to initialize tour. {message} - Expected Start: {ExpectedTourDate} - {tourRoute}", e.Message,
                ExpectedTourDate,
                string.Format("TourRouteId: {0}, StartTime: {1}, ExpectedTours: {2}",
                    TourRoute?.TourRouteId, TourRoute?.StartTime, string.Join("; ", TourRoute?.ExpectedTours?.Select(et =>
                        string.Format("StartTimeLocal: {0}, EndTimeLocal: {1}, Days: {2}", et.StartTimeLocal, et.EndTimeLocal, et.Days)) ?? Enumerable.Empty<string>())));
            await _dialogService.ErrorAlertAsync("There was an error retrieving your tour details");
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void HandleTaskProgressChanged(object sender, BackgroundTaskProgress e)
    {
        SetIsBackgroundTaskInProgressIfNecessary();
    }

    private void HandleTaskCompleted(object sender, BackgroundTaskProgress e)
    {
        SetIsBackgroundTaskInProgressIfNecessary();
    }
    
    /// <summary>
    /// Progress and completion events both end here, so the indicator follows the service's
    /// IsProcessingTasks whichever event arrives last.
    /// </summary>
    private void SetIsBackgroundTaskInProgressIfNecessary()
    {
        if (_backgroundTaskService.IsProcessingTasks != IsBackgroundTaskInProgress)
        {
            IsBackgroundTaskInProgress = _backgroundTaskService.IsProcessingTasks;
        }
    }

    public void CloseBackgroundTasksModal()
    {
        BackgroundTasksModalVisible = false;
    }

    public void BackgroundTasksButtonTapped()
    {
        BackgroundTasksModalVisible = !BackgroundTasksModalVisible;
    }
    
    public void ToggleTourMenu()
    {
        ShowTourMenu = !ShowTourMenu;
    }

    /// <summary>
    /// A null tag is accepted and gives a null IncidentCheckpointId. The menu is toggled, which
    /// closes it when the report was started from the open menu.
    /// </summary>
    public void ReportIncidentTapped(Tag tag)
    {
        IncidentCheckpointId = tag?.Id;
        ShowIncidentModal = true;
        ToggleTourMenu();
    }

    /// <summary>
    /// Any navigation after at least one tag has a scan time shows this toast; no saving is done in
    /// this handler.
    /// </summary>
    private void LocationChanged(
        object sender,
        Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs e)
    {
        if (TourRoute?.Tags != null && TourRoute.Tags.Any(t => t.ScannedTimeLocal.HasValue))
        {
            _dialogService.Toast("Tour progress saved");
        }
    }

    /// <summary>
    /// Binds the list component's skip, incident and scan callbacks to this view model. The scan
    /// callback only opens the tag's questions through SetActiveTag and records no scan.
    /// </summary>
    public TourTagListViewModel GetTourTagListViewModel(IEnumerable<Tag> tags,
        string tagDescriptor = "")
    {
        return new TourTagListViewModel
        {
            Tags = tags,
            TagDescriptor = tagDescriptor,
            SkipTagCallback = EventCallback.Factory.Create<Tag>(this, tag => SkipTag(tag)),
            ReportIncidentCallback =
                EventCallback.Factory.Create<Tag>(this, tag => ReportIncidentTapped(tag)),
            ScannedTagCallback =
                EventCallback.Factory.Create<Tag>(this, tag => SetActiveTag(tag))
        };
    }

    /// <summary>
    /// Skips reuse HandleScannedTag with skipped true, so a skipped tag gets the same scan-time,
    /// location and sync handling plus a Skipped status and override text.
    /// </summary>
    private async Task SkipTag(Tag skippedTag)
    {
        try
        {
            IsBusy = true;
            await HandleScannedTag(skippedTag, true);
        }
        catch (Exception e)
        {
            _logger.LogAdaptive(e, "Failed to skip tag. {message}", e.Message);
            _dialogService.Toast("There was an error skipping your tag. If the problem persists, please close the app and try again.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Parses ExpectedTourDate with invariant culture and asks IToursService for the matching
    /// expected tour. The copy stored on the route keeps that entry's start and end times but takes
    /// Days from today's weekday.
    /// </summary>
    private void SetMatchedExpectedTour()
    {
        var matchDate = DateTime.ParseExact(ExpectedTourDate, "yyyyMMddHHmmss",
            System.Globalization.CultureInfo.InvariantCulture);

        var matchedExpectedTour = _toursService.GetMatchedExpectedTour(matchDate, TourRoute);

        if (TourRoute != null)
        {
            TourRoute.MatchedExpectedTour = new ExpectedTours
            {
                Days = DateTime.Now.DayOfWeek.MapDayOfWeekToTourDayOfWeek(),
                StartTimeLocal = matchedExpectedTour.StartTimeLocal,
                EndTimeLocal = matchedExpectedTour.EndTimeLocal
            };
        }
    }

    /// <summary>
    /// When the tag list is null or any tag is not completed, nothing is synced and the incomplete
    /// tags are listed with a warning. Otherwise completion is synced with the tour start time.
    /// After that, exitPage true returns to the tour list and false shows the success view.
    /// </summary>
    public async Task CompleteTour(bool exitPage = false)
    {
        try
        {
            if (!(TourRoute is {Tags: not null} && TourRoute.Tags.All(t => t.IsCompleted)))
            {
                IncompleteTourCheckpoints = TourRoute?.Tags?.Where(tag => !tag.IsCompleted).ToList();
                TourCompletionType = TourCompletionType.Warning;
                Completing = true;
                // Hides the all-complete message so the warning is the only completion view shown.
                ShowCompleteMessage = false;
                return;
            }

            // sync end with api
            await _dataSyncService.SyncCompleteTour(TourRoute, _tourStart);
            
            if (exitPage)
            {
                _navigationManager.NavigateTo("/tours");
                return;
            }
            
            TourCompletionType = TourCompletionType.Success;
            Completing = true;
        }
        catch (DataSyncException)
        {
            // A sync failure gets only an alert; other exceptions are also logged.
            await _dialogService.ErrorAlertAsync("There was an error completing your tour");
        }
        catch (Exception e)
        {
            _logger.LogAdaptive(e, "Failed to complete tour. {message}", e.Message);
            await _dialogService.ErrorAlertAsync("There was an error completing your tour");
        }
    }

    /// <summary>
    /// Writes the modal's answers into the matching route tag and syncs. When no answer was given
    /// at all, it only closes the questions. isCompleted is passed inverted as the sync's third
    /// argument.
    /// </summary>
    public async Task SaveQuestions(bool isCompleted = false)
    {
        // persist data
        if (!ShouldSyncTourProgress())
        {
            SetActiveTag(null); 
            return;
        }

        try
        {
            // Finds the route tag that the active copy came from: same Id, plus either the same
            // first question Id or the same scan time, which separates repeated tags that share an
            // Id. More than one match makes SingleOrDefault throw, and the generic catch handles
            // it.
            var tourTag = TourRoute.Tags.SingleOrDefault(routeTag =>
                routeTag.Id == ActiveTag.Id &&
                (routeTag.Questions?.First().Id == ActiveTag.Questions?.First().Id ||
                 routeTag.ScannedTimeLocal == ActiveTag.ScannedTimeLocal)
            );
            UpdateQuestionDetails(tourTag);
            await _dataSyncService.SyncTourProgress(TourRoute, _tourStart, !isCompleted);

            // The route is reloaded from the cache after sync, and its MatchedExpectedTour is set
            // again so the route held here still carries one.
            if (_tourCacheService.ActiveTour != null)
            {
                TourRoute = _tourCacheService?.ActiveTour?.TourRoute;
                SetMatchedExpectedTour();
            }
            
            ShowCompleteMessage = TourRoute?.Tags != null &&
                                  TourRoute.Tags.All(t => t.IsCompleted);

            SetActiveTag(null);
        }
        catch (DataSyncException)
        {
            await _dialogService.AlertAsync("Error", "There was an error saving your tasks");
        }
        catch (Exception e)
        {
            _logger.LogAdaptive(e, "Failed to save tasks. {message}", e.Message);
            await _dialogService.ErrorAlertAsync("There was an error saving your tasks");
        }
    }

    public void NavigateBackToTours()
    {
        _navigationManager.NavigateTo("/tours");
    }

    /// <summary>
    /// Entry point for scanner results. It returns at once while another scan is being handled, and
    /// finally clears both flags so a failed scan does not block later ones. Exceptions are caught
    /// here because an async void method gives its caller no task to observe.
    /// </summary>
    public async void BarcodeScanned(string tagContents)
    {
        if (IsHandlingTag) return;

        try
        {
            if (!IsHandlingTag)
            {
                IsBusy = true;
                IsHandlingTag = true;
                await ProcessTagContent(tagContents);   
            }
        }
        catch (Exception e)
        {
            _logger.LogAdaptive(e, "Failed to scan barcode. {message}", e.Message);
            _dialogService.Toast("There was an error scanning your barcode or QR code. If the problem persists, please close the app and try again.");
            return;
        }
        finally
        {
            IsHandlingTag = false;
            IsBusy = false;
        }
    }

    /// <summary>
    /// Returns the first unscanned route tag whose contents equal the scanned text (both trimmed,
    /// compared ignoring case), or null after a toast. The same code can be scanned once for each
    /// route tag that carries it. For example, with three matching tags and two already scanned,
    /// the third is returned, and a fourth scan is refused. In a QA session each refusal also opens
    /// the override modal.
    /// </summary>
    private Tag ValidateScannedTag(string tagContent)
    {
        // strip surrounding whitespace
        var trimmedTagContent = tagContent.Trim();

        // determine if QR code is on current tour or not
        var matchedTag = TourRoute.Tags.Where(t =>
            trimmedTagContent.Equals(t.TagContents?.Trim(), StringComparison.InvariantCultureIgnoreCase));

        if (matchedTag.Count() == 0)
        {
            _logger.LogWarning("Tag not found in tour route. {trimmedTagContent}", trimmedTagContent);
            _dialogService.Toast("Unable to find this tag in the current tour");
            QaTagHandling(); 
            return null;
        }

        // determine if tag has been scan too many times already
        var availableTag = matchedTag.FirstOrDefault(t => !t.ScannedTimeLocal.HasValue);
        if (availableTag is null)
        {
            _dialogService.Toast(
                "This tag has already been scanned the required number of times for this tour.");
            QaTagHandling();
            return null;
        }

        if (!IsTagNextInOrder(availableTag))
        {
            QaTagHandling();
            return null;
        }

        return availableTag;
    }

    /// <summary>
    /// In sequential routes the tag must be the first route tag, in list order, that has no scan
    /// time; with tags A, B and C and only A scanned, only B passes. Tag equality is decided by
    /// Tag's Equals. Other route orders accept any tag.
    /// </summary>
    private bool IsTagNextInOrder(Tag tag)
    {
        // if in linear mode, validate that we have scanned the checkpoints before
        if (TourRoute.Order == CheckpointOrder.Sequential)
        {
            var uncompletedTag = TourRoute.Tags.FirstOrDefault(t => !t.ScannedTimeLocal.HasValue);
            if (uncompletedTag is not null && !uncompletedTag.Equals(tag))
            {
                _dialogService.Toast("This tour must be executed sequentially. The next checkpoint is " +
                                     uncompletedTag.Name);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Invalid scans stop here after a toast has already been shown; valid ones are recorded by
    /// HandleScannedTag as non-skipped.
    /// </summary>
    public async Task ProcessTagContent(string tagContent)
    {
        Tag matchedTag = ValidateScannedTag(tagContent);
        if (matchedTag == null) return;

        await HandleScannedTag(matchedTag,false);
    }

    /// <summary>
    /// Persists the scan result
    /// </summary>
    public async Task HandleScannedTag(Tag foundTag, bool skipped = false)
    {
        // persist tag scan time and location
        try
        {
            SetActiveTag(foundTag);
            
            SetActiveTag(foundTag);

            // Locates the route tag that matches foundTag by Id, contents and scan time. First
            // throws when none matches, and the generic catch reports that as a processing error.
            TourRoute.Tags
                .First(existingTag => existingTag.Id == foundTag.Id && existingTag.TagContents == foundTag.TagContents &&
                                      existingTag.ScannedTimeLocal == foundTag.ScannedTimeLocal).ScannedTimeLocal =
                foundTag.ScannedTimeLocal;

            // Tags with questions get their scan time through Tag.SetScannedTime over the route's
            // tags. Tags without questions are stamped with the current time and Scanned status
            // here.
            if (foundTag.Questions != null)
            {
                // the task questions that SetActiveTag had IDynamicQuestionService build from the tag's TagQuestionDtos
                IEnumerable<ITagQuestion> currentQuestions = QuestionModalVM.Questions ?? new ObservableCollection<ITagQuestion>();
                
                // A skip resets each question, stamps it as answered now and puts the system
                // override text into each child question's default value. A normal scan only
                // resets the answers, so the modal opens blank.
                currentQuestions.ToList().ForEach(q =>
                {
                    if (skipped)
                    {
                        q.ResetAnswer();
                        q.AnsweredDateTime = DateTime.Now;
                        foreach (var childQuestion in q.ChildQuestions)
                        {
                            childQuestion.DefaultValue = Constants.SystemOverrideText;
                        }
                    }
                    else
                    {
                        q.ResetAnswer();
                    }
                });

                QuestionModalVM.Questions = new ObservableCollection<ITagQuestion>(currentQuestions);
                Tag.SetScannedTime(TourRoute.Tags.ToList(), foundTag);
                // For skips, the reset questions are written back into foundTag now, as
                // TaskCompleted does after a normal answer.
                if (skipped) UpdateQuestionDetails(foundTag);
            }
            else
            {
                foundTag.ScannedTimeLocal = DateTime.Now;
                foundTag.Status = TagStatus.Scanned;
            }

            // Applied after the branches above so the Skipped status replaces any status set
            // there.
            if (skipped)
            {
                foundTag.SkipReason = Constants.SystemOverrideText;
                foundTag.Status = TagStatus.Skipped;
            }

            // sync data with api
            var location = await _geolocationService.GetLocationAsync();
            // Stored as invariant-culture latitude,longitude so the decimal separator is a dot;
            // with no location the value is just a comma.
            foundTag.Location = FormattableString.Invariant($"{location?.Latitude},{location?.Longitude}");

            await _dataSyncService.SyncTourProgress(TourRoute, _tourStart, !skipped);

            // When the cache reports the tour complete after this sync, completion runs at once.
            // CompleteTour shows its warning instead if any route tag is still incomplete.
            if (_tourCacheService.ActiveTour?.IsCompleted == true)
            {
                await CompleteTour();
            }
        }
        catch (DataSyncException)
        {
        }
        catch (Exception e)
        {
            _logger.LogAdaptive(e, "Failed to process scanned tag. {message}", e.Message);
            await _dialogService.ErrorAlertAsync("There was an error processing your scan");
        }
    }

    /// <summary>
    /// Null closes the questions by clearing the modal's tag and questions. Otherwise a mapped copy
    /// becomes ActiveTag, the modal is initialized from it, and its completion callback is pointed
    /// at TaskCompleted so submitted answers come back here.
    /// </summary>
    public void SetActiveTag(Tag tag)
    {
        if (tag == null)
        {
            QuestionModalVM.ActiveTag = null;
            QuestionModalVM.Questions = null;
            ActiveTag = null;
            return;
        }

        ActiveTag = _mapper.Map<Tag>(tag);
        QuestionModalVM.Initialize(ActiveTag);
        QuestionModalVM.TaskCompletedCallback = EventCallback.Factory.Create(this, TaskCompleted);
    }

    /// <summary>
    /// True only when the modal holds questions and at least one question or child question has a
    /// non-null answer. For example, three questions with every answer null give false, so nothing
    /// is synced.
    /// </summary>
    private bool ShouldSyncTourProgress()
    {
        return QuestionModalVM.Questions != null && !QuestionModalVM.Questions.All(questions =>
            questions.AnswerValue == null && questions.ChildQuestions.All(cq => cq.AnswerValue == null));
    }

    /// <summary>
    /// Does the same write-back as SaveQuestions but syncs with fixed true and false flags, leaves
    /// ActiveTag set and does not update ShowCompleteMessage.
    /// </summary>
    private async Task TaskCompleted()
    {
        if (!ShouldSyncTourProgress())
        {
            SetActiveTag(null);
            return;
        }

        try
        {
            var tourTag = TourRoute.Tags.SingleOrDefault(routeTag =>
                routeTag.Id == ActiveTag.Id &&
                (routeTag.Questions?.First().Id == ActiveTag.Questions?.First().Id ||
                 routeTag.ScannedTimeLocal == ActiveTag.ScannedTimeLocal)
            );

            // update the tag object with the new question/answers
            UpdateQuestionDetails(tourTag);
            await _dataSyncService.SyncTourProgress(TourRoute, _tourStart, true, false);

            if (_tourCacheService.ActiveTour != null)
            {
                TourRoute = _tourCacheService?.ActiveTour?.TourRoute;
                SetMatchedExpectedTour();
            }
        }
        catch (DataSyncException)
        {
            await _dialogService.AlertAsync("Error", "There was an error saving your tasks");
        }
        catch (Exception e)
        {
            _logger.LogAdaptive(e, "Failed to save tasks. {message}", e.Message);
            await _dialogService.ErrorAlertAsync("There was an error saving your tasks");
        }
    }

    /// <summary>
    /// Copies the modal's answers into each of the route tag's questions, matching modal questions
    /// whose Key equals the question Id as a string. Each question needs a matching modal entry
    /// with at least one child question, otherwise First throws.
    /// </summary>
    private void UpdateQuestionDetails(Tag tourTag)
    {
        foreach (TagQuestionDto question in tourTag.Questions)
        {
            var activeQuestion = QuestionModalVM.Questions.First(activeQuestion =>
                    activeQuestion.Key == question.Id.ToString()
                );
            var subQuestion = activeQuestion.ChildQuestions.First();

            // The completion time prefers the question's own answer time, then its first child's
            // answer time, and otherwise uses default DateTime.
            question.CompletionDateLocal = activeQuestion.AnsweredDateTime ??
                                           activeQuestion.ChildQuestions.FirstOrDefault()?.AnsweredDateTime ??
                                           default;
            // The first child's answer is used as the skip reason; a null answer becomes an empty
            // string, and a non-string answer makes the cast throw.
            question.SkipReason = (string)subQuestion.AnswerValue ?? string.Empty;
            question.TaskComments = activeQuestion.TaskComments;
            question.TaskFiles = activeQuestion.TaskFiles;

            // Answered with no skip reason gives Completed, answered with a skip reason gives
            // Skipped, and unanswered gives None regardless of the skip reason.
            if (question.IsAnswered && string.IsNullOrWhiteSpace(question.SkipReason))
            {
                question.Status = TagQuestionStatus.Completed;
            }
            else if (question.IsAnswered && !string.IsNullOrWhiteSpace(question.SkipReason))
            {
                question.Status = TagQuestionStatus.Skipped;
            }
            else
            {
                question.Status = TagQuestionStatus.None;
            }
        }
    }

    /// <summary>
    /// Only in a QA session does a rejected scan open the override modal with the incomplete tags
    /// listed; otherwise the toast already shown is the only feedback.
    /// </summary>
    private void QaTagHandling()
    {
        if (IsQaSession)
        {
            IncompleteTourCheckpoints = TourRoute?.Tags?.Where(t => !t.IsCompleted).ToList();
            ShowScanOverrideModal = true;
        }
    }

    /// <summary>
    /// Removes the three handlers that Initialize subscribed, so the navigation and background-task
    /// services stop calling into this view model.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        _navigationManager.LocationChanged -= LocationChanged;
        _backgroundTaskService.TaskCompleted -= HandleTaskCompleted;
        _backgroundTaskService.TaskProgressChanged -= HandleTaskProgressChanged;
    }
}
