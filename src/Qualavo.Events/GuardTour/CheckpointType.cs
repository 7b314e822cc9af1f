/*
 * Checkpoint scan kinds, with Unknown as the 0 default.
 */
namespace Qualavo.Events.GuardTour;

public enum CheckpointType
{
	Unknown = 0,
	QrCode = 1,
	Nfc = 2
}
