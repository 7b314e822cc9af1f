/*
 * Drives a modal in which the user works through a tag's checklist questions for the active tour
 * and attaches photos to each task. Initialize builds Questions from the tag and computes
 * CanComplete. GetQuestionParameters hooks each question's answer-changed event back into
 * SetCanComplete. TaskSelected resets the shared Files collection for one task.
 * HandleAnswerTaskClicked writes the answer and Files back onto that task, while
 * HandleAnswerTaskCancelled discards an unsaved one.
 */
using Microsoft.AspNetCore.Components;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Qualavo.Mobile.Shared.Models.Enums;
using Serilog;

namespace Qualavo.Mobile.Shared.ViewModels;
public partial class QuestionModalViewModel : BaseIncidentFileViewModel
{
    #region Private Readonly

    private ITourCacheService _tourCacheService;
    private IDynamicQuestionService _dynamicQuestionService;

    #endregion

    #region Public Properties
    /// <summary>
    /// Calback fired when the currently active task is completed
    /// </summary>
    public EventCallback TaskCompletedCallback;

    private IncidentFileDto? _currentPhoto;
    /// <summary>
    /// The photo that is being viewed
    /// </summary>
    public IncidentFileDto? CurrentPhoto
    {
        get => _currentPhoto;
        set
        {
            // Assigning the same instance raises no notification, so bindings refresh only on a
            // real change; the other hand-written setters work the same way.
            if (Equals(_currentPhoto, value)) return;
            _currentPhoto = value;
            OnPropertyChanged(nameof(CurrentPhoto));
        }
    }

    private Tag? _activeTag;
    /// <summary>
    /// The tag that is currently being viewed
    /// </summary>
    public Tag? ActiveTag
    {
        get => _activeTag;
        set
        {
            if (Equals(_activeTag, value)) return;
            _activeTag = value;
            OnPropertyChanged(nameof(ActiveTag));
        }
    }

    private ObservableCollection<ITagQuestion>? _questions;
    /// <summary>
    /// The questions that need to be answered before a tag is checked
    /// </summary>
    public ObservableCollection<ITagQuestion>? Questions
    {
        get => _questions;
        set
        {
            if (Equals(_questions, value)) return;
            _questions = value;
            OnPropertyChanged(nameof(Questions));
        }
    }

    private Tour? _activeTour;
    /// <summary>
    /// The active tour the user is scanning tags for
    /// </summary>
    public Tour? ActiveTour
    {
        get => _activeTour;
        set
        {
            if (Equals(_activeTour, value)) return;
            _activeTour = value;
            OnPropertyChanged(nameof(ActiveTour));
        }
    }

    /// <summary>
    /// The currently active question that is being answered
    /// </summary>
    [ObservableProperty]
    private ITagQuestion<bool?> _currentTagQuestionTask = null!;

    private bool _canComplete;
    /// <summary>
    /// Only this class sets this flag, through SetCanComplete and GetQuestionParameters.
    /// </summary>
    public bool CanComplete
    {
        get => _canComplete;
        private set
        {

            if (_canComplete == value) return;
            _canComplete = value;
            OnPropertyChanged(nameof(CanComplete));
        }
    }



    #endregion

    #region Constructor

    public QuestionModalViewModel(ICameraService cameraService, ITourCacheService tourCacheService, IDynamicQuestionService dynamicQuestionService, ApplicationStateService appStateService, IConnectivityService connectivityService, ILogger logger) : base(cameraService, appStateService, connectivityService, logger)
    {
        _tourCacheService = tourCacheService;
        _dynamicQuestionService = dynamicQuestionService;
        // The active tour is read from the cache once; a later change in the cache is not seen
        // unless ActiveTour is set again.
        ActiveTour = _tourCacheService.ActiveTour;
    }
    #endregion

    #region Photo Methods

    /// <summary>
    /// Uses the camera to take a photo of the incident
    /// </summary>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public new async Task<string> TakePhoto()
    {
        // The base capture runs before the tour check, so with no active tour the photo is already
        // taken when the exception is thrown.
        var internalId = await base.TakePhoto();

        if (ActiveTour == null)
        {
            throw new InvalidOperationException("An active tour is not set");
        }

        return internalId;
    }

    /// <summary>
    /// Removes a photos from the observable collection
    /// </summary>
    /// <param name="internalId"></param>
    public new void RemovePhoto(string internalId)
    {
        base.RemovePhoto(internalId);

        if (CurrentPhoto?.InternalId == internalId)
        {
            CurrentPhoto = null;
        }
    }

    public void TaskSelected(ITagQuestion<bool?> tagQuestion)
    {
        CurrentTagQuestionTask = tagQuestion;
        // Files is shared across tasks, so it is emptied on each selection; otherwise
        // HandleAnswerTaskClicked would save the previous task's photos onto this one.
        Files.Clear();
        CurrentPhoto = null;

        // Photos are restored only for tasks already answered with stored files; LoadPhotos is not
        // awaited here, so Files fills in after TaskSelected returns.
        if (CurrentTagQuestionTask.AnsweredDateTime.HasValue && CurrentTagQuestionTask.TaskFiles?.Any() == true)
        {
            LoadPhotos();
        }
        
    }

    private async Task LoadPhotos()
    {
        if (CurrentTagQuestionTask == null)
            return;

        if (CurrentTagQuestionTask.TaskFiles?.Any() == true)
        {
            // Entries that carry bytes are shown from memory as a JPEG data URI, each with a fresh
            // GUID, so InternalIds differ on every reload.
            foreach (var tf in CurrentTagQuestionTask.TaskFiles.Where(tf => tf.Item2.Length > 0))
            {
                Files.Add(new IncidentFileDto
                {
                    InternalId = Guid.NewGuid().ToString(),
                    FileContent = tf.Item2,
                    Filename = tf.Item1,
                    ImageTagSrc = "data:image/jpeg;base64," + Convert.ToBase64String(tf.Item2)
                });
            }
            // Entries with empty content are passed to LoadPhoto by filename, all started together
            // and awaited as one.
            await Task.WhenAll(CurrentTagQuestionTask.TaskFiles.Where(tf => tf.Item2.Length == 0).Select(tf => LoadPhoto(tf.Item1)));

        }
    }

    #endregion

    #region Event Handling

    public Dictionary<string, object?> GetQuestionParameters(ITagQuestion? question)
    {
        // A handler is attached only while the question has none, so repeated calls for the same
        // question do not stack subscriptions.
        if(question != null && question.AnswerChangedHandler == null)
        {
            question.AnswerChangedHandler += new EventHandler((sender, e) =>
            {
                SetCanComplete();
            });

            if(question == CurrentTagQuestionTask)
            {
                CanComplete = true;
            }
        }

        // TaskSelected is wrapped in an EventCallback bound to this view model.
        return new Dictionary<string, object?>
        {
            { "TagQuestion", question },
            { "TaskSelected", EventCallback.Factory.Create<ITagQuestion<bool?>>(this, TaskSelected) }
        };
    }

    private void SetCanComplete()
    {
        // A null Questions counts as complete. Example: question A answered true passes; question
        // B unanswered with child answers "yes" and "" fails, because an empty string counts as
        // missing, so CanComplete is false.
        CanComplete = Questions?.All(q => ((bool?)q.AnswerValue).GetValueOrDefault() || !q.ChildQuestions!.Any(cq => cq.AnswerValue == null || cq.AnswerValue as string == "")) ?? true;
    }

    public async void HandleAnswerTaskClicked()
    {
        if (CurrentTagQuestionTask == null)
        {
            return;
        }

        // Completing records a true answer and the local time, and snapshots Files as filename and
        // bytes pairs; TaskSelected and HandleAnswerTaskCancelled later check that
        // AnsweredDateTime.
        CurrentTagQuestionTask.Answer.Value = true;
        CurrentTagQuestionTask.AnsweredDateTime = DateTime.Now;
        CurrentTagQuestionTask.TaskFiles = Files.Select(f => (f.Filename!, f.FileContent)).ToList();
        // The task is cleared before the callback runs; a failure in the callback is logged and
        // not rethrown.
        CurrentTagQuestionTask = null;

        try
        {
            await TaskCompletedCallback.InvokeAsync();
        }
        catch (Exception e)
        {
            _logger.Error(e, "Error invoking TaskCompletedCallback");
        }
    }

    public ExpandType GetExpansionType(ITagQuestion question)
    {
        // Example: a question answered true is Disabled; one whose children all have null answers,
        // including one with no children, is Skip; any non-null child answer gives Arrows.
        if (question.AnswerValue as bool? == true)
        {
            return ExpandType.Disabled;
        }

        if (question.ChildQuestions.All(cq => cq.AnswerValue == null))
        {
            return ExpandType.Skip;
        }

        return ExpandType.Arrows;
    }

    public void HandleAnswerTaskCancelled()
    {
        if (CurrentTagQuestionTask == null)
        {
            return;
        }

        //need to clear out the answers,comments, and images to prevent subsequent answering
        if (CurrentTagQuestionTask.AnsweredDateTime == null)
        {
            // A task that was answered before keeps its saved answer, comments and files when the
            // modal is cancelled.
            CurrentTagQuestionTask.ResetAnswer();
            CurrentTagQuestionTask.TaskComments = null;
            CurrentTagQuestionTask.TaskFiles = null!;
        }

        CurrentTagQuestionTask = null;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Clears out observable collections of the view model
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public void Initialize(Tag tag)
    {
        // The tour check runs after base.Initialize, so it throws only after that setup has
        // happened.
        base.Initialize();

        if (ActiveTour == null)
        {
            throw new InvalidOperationException("An active tour is not set");
        }

        ActiveTag = tag;
        // Questions are rebuilt from the tag's own questions by the dynamic question service, and
        // CanComplete is then recomputed for the new set.
        Questions = _dynamicQuestionService.GetChecklistQuestions(ActiveTag.Questions!);
        SetCanComplete();
    }
    #endregion
}
