// Stand-in for Telerik UI for Blazor: the two-way value binding (Value/ValueChanged/ValueExpression) and Class
// shared by the stand-in's input components.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

public abstract class TelerikInputBase<TValue> : ComponentBase
{
    [Parameter] public TValue Value { get; set; } = default!;
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
    [Parameter] public string? Class { get; set; }

    protected Task SetValueAsync(TValue value)
    {
        Value = value;
        return ValueChanged.InvokeAsync(value);
    }
}
