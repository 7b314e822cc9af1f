// Stand-in for Telerik UI for Blazor: what TelerikDropDownList and TelerikMultiSelect share. Each item of Data shows
// the property named by TextField and stands for the property named by ValueField; without them, the item itself.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

public abstract class TelerikListBase<TItem, TValue, TBound> : TelerikInputBase<TBound>
{
    [Parameter] public IEnumerable<TItem>? Data { get; set; }
    [Parameter] public string? TextField { get; set; }
    [Parameter] public string? ValueField { get; set; }
    [Parameter] public string? HelpText { get; set; }
    [Parameter] public bool Enabled { get; set; } = true;

    protected List<TItem> Items => Data?.ToList() ?? new List<TItem>();

    protected string? TextOf(TItem item) => (TextField is null ? item : typeof(TItem).GetProperty(TextField)?.GetValue(item))?.ToString();

    protected TValue ValueOf(TItem item) => (TValue)(ValueField is null ? item : typeof(TItem).GetProperty(ValueField)?.GetValue(item))!;

    protected object? FieldOf(TItem item, string field) => typeof(TItem).GetProperty(field)?.GetValue(item);
}
