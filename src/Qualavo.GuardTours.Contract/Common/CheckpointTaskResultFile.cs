/*
 * Locates one attached file by storage bucket and key, with its file name and upload key.
 */
namespace Qualavo.GuardTours.Contract.Common;

public class CheckpointTaskResultFile
{
    public string S3Bucket { get; set; }
    public string S3Key { get; set; }
    public string Filename { get; set; }
    public string OriginalUploadKey { get; set; }
}
