/*
 * Adds to the inherited Name the client's Guid, a punch tolerance in whole meters, a time zone
 * string and an optional physical address.
 */
namespace Qualavo.Events.Client;

public class ClientLocationChangeDetailedEvent : ClientLocationChangeEvent
{
    public Guid ClientUuid { get; set; }
    public int GpsPunchToleranceMeters { get; set; }
    public string? TimeZone { get; set; }
    /// <summary>
    /// Both the Address and its GpsLocation are nullable, so readers must check each level before
    /// reading Latitude or Longitude.
    /// </summary>
    public Address? PhysicalAddress { get; set; }

    public class Address
    {
        public string? Address1 { get; set; }
        public string? Address2 { get; set; }
        public string? City { get; set; }
        public string? PostalCode { get; set; }
        public string? StateAbreviation { get; set; }
        public string? Country { get; set; }
        public Coordinate? GpsLocation { get; set; }
    }

    public class Coordinate
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
