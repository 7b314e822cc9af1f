/*
 * Holds a file name together with that file's raw byte content.
 */
namespace Qualavo.Mobile.Api.Client.Models;

public class IncidentFile
{
    public string Filename { get; set; }
    public byte[] FileContent { get; set; }
}
