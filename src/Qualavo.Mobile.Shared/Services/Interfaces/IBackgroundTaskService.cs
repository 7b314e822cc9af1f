/*
 * Tracks background tasks keyed by string id, each with step counts. Callers start or upsert a
 * task, report completed or remaining steps, and query one task or all in progress. Separate
 * events signal progress and completion.
 */
using System;
using System.Collections.Generic;
using Qualavo.Mobile.Shared.Models;

namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    public interface IBackgroundTaskService
    {
        event EventHandler<BackgroundTaskProgress> TaskProgressChanged;
        event EventHandler<BackgroundTaskProgress> TaskCompleted;
        bool IsProcessingTasks { get; }
   
        void StartTask(string taskId, int totalSteps, string description);
        void UpdateTaskProgress(string taskId, int completedSteps);
        BackgroundTaskProgress GetTaskProgress(string taskId);
        List<BackgroundTaskProgress> GetTasksInProgress();
        void AddOrUpdateTask(string taskId, int totalSteps, string description);
        void UpdateRemainingSteps(string taskId, int remainingSteps);
    }
}
