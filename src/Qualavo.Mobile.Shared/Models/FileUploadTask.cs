/*
 * Describes a file to upload for a task at a tour checkpoint, holding a presigned URL and an
 * optional creation time.
 */
namespace Qualavo.Mobile.Shared.Models;

public class FileUploadTask
{
    public string Filename { get; set; }
    public Guid TourId { get; set; }
    public Guid CheckpointId { get; set; }
    public Guid TaskId { get; set; }
    public string PresignedUrl { get; set; }
    public DateTime? TaskCreationDate { get; set; }
}
