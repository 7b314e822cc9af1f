/*
 * Tour route creation event with client and work order references, a UTC start and optional end, a
 * geofence and expected tour windows; GeoFence and ExpectedTours start non-null.
 */
namespace Qualavo.Events.GuardTour;

public class TourRouteCreationEvent : BaseEvent
{
	public string TourRouteName { get; set; }
	public int TourTemplateId { get; set; }
	public string ClientName { get; set; }
	public string WorkOrderNumber { get; set; }
	public Guid WorkOrderLineageId { get; set; }
	public DateTime StartDateUtc { get; set; }
	public DateTime? EndDateUtc { get; set; }
	public GeoFence GeoFence { get; set; } = new();
	public List<ExpectedTour> ExpectedTours { get; set; } = new();

	public class ExpectedTour
	{
		public TourDayOfWeek Days { get; set; }
		public DateTime StartTimeLocal { get; set; }
		public DateTime EndTimeLocal { get; set; }

		/// <summary>
		/// Days combines power-of-two flags, so Monday, Wednesday and Friday give 2 + 8 + 32 = 42,
		/// and None is 0.
		/// </summary>
		[Flags]
		public enum TourDayOfWeek
		{
			None = 0,
			Sunday = 1,
			Monday = 2,
			Tuesday = 4,
			Wednesday = 8,
			Thursday = 16,
			Friday = 32,
			Saturday = 64
		}
	}
}
