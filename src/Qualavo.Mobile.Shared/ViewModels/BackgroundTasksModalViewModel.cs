/*
 * Exposes the background task service's in-progress tasks to a modal and keeps them current. The
 * constructor takes an initial snapshot and subscribes to completion and progress events. Each
 * event replaces the whole list with a fresh snapshot rather than editing it.
 * GetBackgroundTaskProgressText turns a task's step counts into a short label, and Dispose
 * detaches the task handlers after the connectivity ones.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Shared.ViewModels;

public partial class BackgroundTasksModalViewModel : BaseConnectivityViewModel, IDisposable
{
	private readonly IBackgroundTaskService _backgroundTaskService;
	[ObservableProperty] private List<BackgroundTaskProgress> _backgroundTasks = new();

	public BackgroundTasksModalViewModel(IBackgroundTaskService backgroundTaskService, ApplicationStateService appStateService,
		IConnectivityService connectivityService) : base(appStateService, connectivityService)
	{
		_backgroundTaskService = backgroundTaskService;

		_backgroundTaskService.TaskCompleted += HandleTaskCompleted;
		_backgroundTaskService.TaskProgressChanged += HandleTaskProgressChanged;
		// Writes the field directly, so no change notification fires for the initial snapshot.
		_backgroundTasks = _backgroundTaskService.GetTasksInProgress();
	}

	private void HandleTaskProgressChanged(object? sender, BackgroundTaskProgress e)
	{
		BackgroundTasks = _backgroundTaskService.GetTasksInProgress();
	}

	private void HandleTaskCompleted(object? sender, BackgroundTaskProgress e)
	{
		BackgroundTasks = _backgroundTaskService.GetTasksInProgress();
	}

	public string GetBackgroundTaskProgressText(BackgroundTaskProgress task)
	{
		var message = "";
		// Single-step tasks get an empty label; with 5 total and 2 completed the text is "3 of 5
		// remaining".
		if (task.TotalSteps > 1)
		{
			message += $"{task.TotalSteps - task.CompletedSteps} of {task.TotalSteps} remaining";
		}

		return message;
	}


	// Reached through IDisposable when the scope ends; a modal disposes through BaseViewModel and keeps the task
	// subscriptions, as the Header's and the tour page's modals share this scoped view model.
	public new void Dispose()
	{
		base.Dispose();

		_backgroundTaskService.TaskCompleted -= HandleTaskCompleted;
		_backgroundTaskService.TaskProgressChanged -= HandleTaskProgressChanged;
	}
}
