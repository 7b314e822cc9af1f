/*
 * Carries the integer id of the created task template.
 */
namespace Qualavo.GuardTours.Contract.CreateTaskTemplate;

public class CreateTaskTemplateResponse
{
    public int TaskTemplateId { get; set; }
}
