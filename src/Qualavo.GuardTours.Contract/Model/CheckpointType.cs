/*
 * Checkpoint identification method; Unknown is the zero default.
 */
namespace Qualavo.GuardTours.Contract.Model;

public enum CheckpointType
{
    Unknown,
    QrCode,
    Nfc,
}
