/*
 * Guard-tour checkpoint definitions with their tasks, plus recorded results holding a check time,
 * a location and per-task outcomes.
 */
namespace Qualavo.Events.GuardTour;

public class CheckpointInfo
{
	/// <summary>
	/// None is 0, so a task result whose Status is never set reads as None.
	/// </summary>
	public enum CheckpointTaskStatus
	{
		None = 0,
		Completed = 1,
		Skipped = 2
	}

	/// <summary>
	/// Neither list is initialized, so both are null until assigned.
	/// </summary>
	public List<Checkpoint> Checkpoints { get; set; }
	public List<CheckpointResult> CheckpointResults { get; set; }

	public class Checkpoint
	{
		public Guid Id { get; set; }
		public CheckpointType Type { get; set; }
		public string Name { get; set; }
		public List<CheckpointTask> CheckpointTasks { get; set; }
	}

	public class CheckpointResult
	{
		public Guid Id { get; set; }
		public DateTime CheckTimeLocal { get; set; }
		/// <summary>
		/// Inside this class, Location resolves to the nested CheckpointInfo.Location and not to
		/// the namespace-level GuardTour.Location used by GeoFence, even though both have the same
		/// fields.
		/// </summary>
		public Location Location { get; set; }
		public List<CheckpointTaskResult> TaskResults { get; set; }
	}

	public class Location
	{
		public decimal Latitude { get; set; }
		public decimal Longitude { get; set; }
		public decimal? GpsAccuracy { get; set; }
	}

	public class CheckpointTask
	{
		public Guid Id { get; set; }
		public string Description { get; set; }
	}

	public class CheckpointTaskResult
	{
		public Guid TaskId { get; set; }
		public DateTime CompletionDateLocal { get; set; }
		public string SkipReason { get; set; }
		public CheckpointTaskStatus Status { get; set; }
		public string TaskComments { get; set; }
	}
}
