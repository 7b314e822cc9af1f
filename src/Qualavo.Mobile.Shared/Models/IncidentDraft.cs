/*
 * An incident in progress: tag questions in an observable collection, so bound views see additions
 * and removals, plus its attached files; the constructor stores both references as given.
 */
using Qualavo.Mobile.Shared.Models.Tours;
using System.Collections.ObjectModel;

namespace Qualavo.Mobile.Shared.Models;

public class IncidentDraft
{
    public IncidentDraft(ObservableCollection<ITagQuestion> questions, IEnumerable<IncidentFileDto> incidentFiles)
    {
        Questions = questions;
        IncidentFiles = incidentFiles;
    }

    public ObservableCollection<ITagQuestion> Questions { get; set; } 
    public IEnumerable<IncidentFileDto> IncidentFiles { get; set; }
}
