/*
 * Whether a view shows existing data, creates new data or edits it.
 */
namespace Qualavo.Mobile.Shared.Models;

public enum PresentationMode
{
  Read,
  Create,
  Edit
}
