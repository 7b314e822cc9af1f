/*
 * The states of a tag question and a tag, and the NFC or QR code tag types.
 */
namespace Qualavo.Mobile.Shared.Models.Tours;

public enum TagQuestionStatus
{
  None,
  Completed,
  Skipped
}

public enum TagStatus
{
  Ready,
  Scanned,
  Skipped
}

public enum TagType
{
  Nfc,
  Qrcode
}
