/*
 * Describes one upload target by its bucket, key and URL strings.
 */
namespace Qualavo.Mobile.Api.Client.Models;

public class S3UploadResponseItem
{
    public string Bucket { get; set; }
    public string Key { get; set; }
    public string Url { get; set; }
}
