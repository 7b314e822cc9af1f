/*
 * A plain list of S3UploadResponseItem entries with no extra members.
 */
namespace Qualavo.Mobile.Api.Client.Models;

public class S3UploadResponse : List<S3UploadResponseItem>;
