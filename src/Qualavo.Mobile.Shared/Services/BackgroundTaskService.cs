/*
 * Tracks the progress of named background jobs in memory and raises events as they start, advance
 * and finish. All reads and writes of the task map happen under a lock on it. Events are raised
 * after the lock is released, so handlers can call back into the service. The progress objects
 * handed out are the stored instances, which later updates change in place.
 */
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Models.Enums;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Shared.Services;

public class BackgroundTaskService : IBackgroundTaskService
{
    private readonly Dictionary<string, BackgroundTaskProgress> _tasks = new();

    public event EventHandler<BackgroundTaskProgress> TaskProgressChanged;
    public event EventHandler<BackgroundTaskProgress> TaskCompleted;

    public bool IsProcessingTasks => GetTasksInProgress().Count > 0;

    public void StartTask(string taskId, int totalSteps, string description)
    {
        var task = new BackgroundTaskProgress { TaskId = taskId, Status = BackgroundTaskStatus.Started, TotalSteps = totalSteps, Description = description };
        lock (_tasks)
        {
            // An existing entry with the same id is replaced, so starting again resets its
            // progress.
            _tasks[taskId] = task;
        }

        TaskProgressChanged?.Invoke(this, task);
    }

    public void UpdateTaskProgress(string taskId, int completedSteps)
    {
        BackgroundTaskProgress task;
        lock (_tasks)
        {
            if (!_tasks.TryGetValue(taskId, out task))
            {
                return;
            }

            // Clamped to TotalSteps: with 5 total, reporting 7 records 5 and completes the task.
            // An unknown id is ignored.
            task.CompletedSteps = Math.Min(completedSteps, task.TotalSteps);
            task.Status = task.CompletedSteps == task.TotalSteps ? BackgroundTaskStatus.Completed : BackgroundTaskStatus.InProgress;
        }

        TaskProgressChanged?.Invoke(this, task);
        if (task.Status == BackgroundTaskStatus.Completed)
        {
            // TaskCompleted follows TaskProgressChanged and fires on every update that leaves the
            // task complete, not only the first.
            TaskCompleted?.Invoke(this, task);
        }
    }

    public BackgroundTaskProgress GetTaskProgress(string taskId)
    {
        lock (_tasks)
        {
            return _tasks.GetValueOrDefault(taskId);
        }
    }

    public List<BackgroundTaskProgress> GetTasksInProgress()
    {
        lock (_tasks)
        {
            return _tasks.Values.Where(t => t.Status is BackgroundTaskStatus.Started or BackgroundTaskStatus.InProgress).ToList();
        }
    }

    /// <summary>
    /// Starts the task, or, while it runs, sets the steps still to do to <paramref name="totalSteps"/> on top of those done.
    /// </summary>
    public void AddOrUpdateTask(string taskId, int totalSteps, string description)
    {
        var task = GetTaskProgress(taskId);
        if (task == null || task.Status == BackgroundTaskStatus.Completed)
        {
            StartTask(taskId, totalSteps, description);
            return;
        }

        lock (_tasks)
        {
            if (task.Status == BackgroundTaskStatus.Completed)
            {
                // completed since the lookup: its steps start again as StartTask's would
                task.CompletedSteps = 0;
                task.Status = BackgroundTaskStatus.Started;
            }

            // Extends the total rather than replacing it: with 3 of 10 done, asking for 4 more
            // steps gives a total of 7.
            task.TotalSteps = task.CompletedSteps + totalSteps;
            task.Description = description;
        }

        TaskProgressChanged?.Invoke(this, task);
    }

    public void UpdateRemainingSteps(string taskId, int remainingSteps)
    {
        var task = GetTaskProgress(taskId);
        if (task != null)
        {
            // Remaining steps are turned into completed ones: 10 total with 4 remaining records 6
            // done. An unknown id does nothing.
            UpdateTaskProgress(taskId, task.TotalSteps - remainingSteps);
        }
    }
}
