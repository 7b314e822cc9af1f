/*
 * A location reading that serializes to JSON: the four address fields are left out when null, and
 * the numeric fields always appear.
 */
using Newtonsoft.Json;

namespace Qualavo.Mobile.Shared.Services
{
    public class LocationInfo
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string? StreetAddress { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string? City { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string? State { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string? Zip { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// LocationInfoProvider treats a lower value as better and accepts a reading at 10 or
        /// below.
        /// </summary>
        public double GpsAccuracy { get; set; }
        public double Altitude { get; set; }
    }
}
