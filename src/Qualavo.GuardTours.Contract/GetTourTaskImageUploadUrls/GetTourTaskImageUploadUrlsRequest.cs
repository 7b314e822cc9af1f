using System;
using System.Collections.Generic;

namespace Qualavo.GuardTours.Contract.GetTourTaskImageUploadUrls;

/// <summary>
/// Requests upload URLs for one task; Filenames has no initializer and is null unless sent.
/// </summary>
public class GetTourTaskImageUploadUrlsRequest
{
	/// <summary>
	/// The Id of the Tour to be uploaded to
	/// </summary>
	public Guid TourId { get; set; }
    /// <summary>
    /// The Id of the Checkpoint
    /// </summary>
    public Guid CheckpointId { get; set; }
    /// <summary>
    /// The Id of the Task
    /// </summary>
    public Guid TaskId { get; set; }
    /// <summary>
    /// The names of files that you intend to upload - we return unique S3 URLs for each filename
    /// in this request.
    /// </summary>
    public List<string> Filenames { get; set; }
}
