/*
 * Starts a training video session for a UUID, with an optional IVR call id, a PIN and a video
 * title.
 */
using System.ComponentModel.DataAnnotations;

namespace Qualavo.Mobile.Api.Contract.TrainingVideo;

public class CreateTrainingVideoSessionRequest
{
    public Guid Uuid { get; set; }

    public long? IvrCallId { get; set; }

    public string Pin { get; set; }

    public string VideoTitle { get; set; }
}
