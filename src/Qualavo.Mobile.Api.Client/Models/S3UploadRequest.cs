/*
 * Requests upload targets by giving only the number of files.
 */
namespace Qualavo.Mobile.Api.Client.Models;

public class S3UploadRequest  
{
    public int NumFiles { get; set; }
}
