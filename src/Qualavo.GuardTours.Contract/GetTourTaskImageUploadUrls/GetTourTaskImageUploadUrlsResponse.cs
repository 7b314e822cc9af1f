using System.Collections.Generic;

namespace Qualavo.GuardTours.Contract.GetTourTaskImageUploadUrls;

/// <summary>
/// Keys are normalised, so they may not match the requested filenames exactly.
/// </summary>
public class GetTourTaskImageUploadUrlsResponse
{
	/// <summary>
	/// Each key in this dictionary is a normalised filename, each value is the S3 upload URL for the
	/// filename in the request.
	/// </summary>
	public IDictionary<string, string> FileUploadUrls { get; set; }
}
