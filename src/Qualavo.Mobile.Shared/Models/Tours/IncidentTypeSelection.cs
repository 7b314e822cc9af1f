/*
 * Pairs an optional incident category id with an optional incident type id.
 */
namespace Qualavo.Mobile.Shared.Models.Tours
{
    public class IncidentTypeSelection
    {
        public int? IncidentCategoryId { get; set; }

        public int? IncidentTypeId { get; set; }
    }
}
