/*
 * How a checkpoint is identified when scanned; Unknown is the zero default.
 */
namespace Qualavo.GuardTours.Contract.Common.Enums;

public enum CheckpointType
{
    Unknown,
    QrCode,
    Nfc,
}
