/*
 * The lifecycle states of a background task, from started to completed or failed.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Qualavo.Mobile.Shared.Models.Enums;

public enum BackgroundTaskStatus
{
  Started,
  InProgress,
  Completed,
  Failed
}
