/*
 * Selectable answer with an id; ToString returns its name for display.
 */
namespace Qualavo.Mobile.Shared.Models.Tours;

public class AnswerChoice
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public override string ToString() => Name;
}
