// Stand-in for Telerik UI for Blazor: what the input components share. A new value goes out
// through ValueChanged, then tells the form's EditContext that the bound field changed (so its
// validators run), then raises OnChange.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Telerik.Blazor.Components;

public abstract class TelerikInputBase<TValue> : ComponentBase
{
    [CascadingParameter] private EditContext? EditContext { get; set; }

    [Parameter] public TValue Value { get; set; } = default!;
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
    [Parameter] public EventCallback<object> OnChange { get; set; }
    [Parameter] public bool Enabled { get; set; } = true;
    [Parameter] public string? Class { get; set; }

    protected async Task SetValueAsync(TValue value)
    {
        Value = value;
        await ValueChanged.InvokeAsync(value);
        if (EditContext is not null && ValueExpression is not null)
        {
            EditContext.NotifyFieldChanged(FieldIdentifier.Create(ValueExpression));
        }
        await OnChange.InvokeAsync(value);
    }
}
