/*
 * Holds a background task's status and step counts, from which a completion percentage is derived.
 */
using Qualavo.Mobile.Shared.Models.Enums;

namespace Qualavo.Mobile.Shared.Models
{
    public class BackgroundTaskProgress
    {
        public string TaskId { get; set; }
        public BackgroundTaskStatus Status { get; set; }
        public int TotalSteps { get; set; }
        public int CompletedSteps { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Zero total steps yields 0 instead of dividing by zero; 3 of 4 completed steps gives 75.
        /// </summary>
        public double ProgressPercentage => TotalSteps == 0 ? 0 : (double)CompletedSteps / TotalSteps * 100;
    }
}
