/*
 * Free-text fields of a supervisor's visit report: supervisor, callback number, store manager,
 * issues discussed, assessments of the officer, and a summary.
 */
namespace Qualavo.Mobile.Shared.Models;

public class ManagerVisit
{
    public string SupervisorName { get; set; }
    public string CallbackPhoneNumber { get; set; }
    public string StoreManagerName { get; set; }
    public string IssuesDiscussed { get; set; }
    public string OfficerAppearance { get; set; }
    public string OfficerPoKnowledge { get; set; }
    public string OfficerReportingKnowledge { get; set; }
    public string Summary { get; set; }
}
