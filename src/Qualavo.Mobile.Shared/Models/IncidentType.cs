/*
 * Incident type whose JSON keys are incidentTypeId and incidentType, mapped by Newtonsoft
 * attributes.
 */
using Newtonsoft.Json;

namespace Qualavo.Mobile.Shared.Models;

public class IncidentType
{
    [JsonProperty("incidentTypeId")]
    public int Id { get; set; }
    [JsonProperty("incidentType")]
    public string Name { get; set; } = string.Empty;
}
