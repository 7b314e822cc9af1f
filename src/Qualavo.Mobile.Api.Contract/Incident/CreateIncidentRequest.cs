using System.ComponentModel.DataAnnotations;

namespace Qualavo.Mobile.Api.Contract.Incident;

public class CreateIncidentRequest
{
    /// <summary>
    /// [Required] also fails on an empty or whitespace string, not only on null.
    /// </summary>
    [Required]
    public string WorkOrderToken { get; set; }

    /// <summary>
    /// Nullable so [Required] can reject an absent id instead of accepting 0.
    /// </summary>
    [Required]
    public int? ClientLocationId { get; set; }

    public int? EmployeeId { get; set; }

    public int? Type { get; set; }

    /// <summary>
    /// New contract. Each file is provided with its already computed S3 reference.
    /// </summary>
    public List<IncidentFileRequest> Files { get; set; }
    

    /// <summary>
    /// Array of user definable fields to extend the default set of Incident response fields.
    /// </summary>
    public List<Field> Fields { get; set; }

    /// <summary>
    /// Schedule for which the Incident was created.
    /// </summary>
    public int? ScheduleId { get; set; }

    public class IncidentFileRequest
    {
        public string S3Bucket { get; set; }
        public string S3Key { get; set; }
        public string Filename { get; set; }
    }

    public class Field
    {
        public string Label { get; set; }

        public string Key { get; set; }

        public bool IsRequired { get; set; }

        public bool HasPrerequisites { get; set; }

        /// <summary>
        /// Value is object, so its runtime shape depends on the deserializer that fills it.
        /// </summary>
        public object Value { get; set; }

        public string Type { get; set; }
    }
}
