// Stand-in for Telerik UI for Blazor's chart, which is a renderer and is not rebuilt: the chart
// takes the parts the client declares and draws one simple SVG candle per data item from the
// fields named by OpenField, CloseField, HighField and LowField. Clicking a candle raises
// OnSeriesClick with that item and shows the series tooltip Template for it.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components;

public class ChartSeriesClickEventArgs : EventArgs
{
    public object? DataItem { get; set; }
}

public class ChartSeriesTooltipTemplateContext
{
    public object? DataItem { get; set; }
}

/// <summary>
/// A declaration part that only renders its content.
/// </summary>
public abstract class ChartPart : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

public class ChartSeriesItems : ChartPart { }
public class ChartCategoryAxes : ChartPart { }
public class ChartValueAxes : ChartPart { }

public class ChartCategoryAxis : ChartPart
{
    /// <summary>
    /// These four are kept but never read in this stub, while Telerik uses them to set the kind,
    /// date unit, step and colour of the category axis.
    /// </summary>
    [Parameter] public ChartCategoryAxisType Type { get; set; }
    [Parameter] public ChartCategoryAxisBaseUnit BaseUnit { get; set; }
    [Parameter] public double BaseUnitStep { get; set; }
    [Parameter] public string? Color { get; set; }
}

public class ChartCategoryAxisLabels : ChartPart
{
    [Parameter] public int Step { get; set; }
}

/// <summary>
/// Color and MajorUnit here, and Format and Step on the axis labels, have no effect in this stub,
/// where Telerik applies them to the value axis it draws.
/// </summary>
public class ChartValueAxis : ChartPart
{
    [Parameter] public string? Color { get; set; }
    [Parameter] public double MajorUnit { get; set; }
}

public class ChartValueAxisLabels : ChartPart
{
    [Parameter] public string? Format { get; set; }
    [Parameter] public int Step { get; set; }
}

public class ChartPlotArea : ChartPart
{
    [CascadingParameter] private TelerikChart? Chart { get; set; }
    [Parameter] public string? Background { get; set; }

    protected override void OnParametersSet()
    {
        if (Chart is not null && Chart.PlotBackground != Background)
        {
            Chart.PlotBackground = Background;
            Chart.Refresh();
        }
    }
}

public class ChartSeries : ChartPart
{
    [CascadingParameter] private TelerikChart? Chart { get; set; }
    /// <summary>
    /// Every series is drawn as candles whatever Type, Name or CategoryField say, where Telerik
    /// draws the given series type along the category field.
    /// </summary>
    [Parameter] public ChartSeriesType Type { get; set; }
    [Parameter] public string? Name { get; set; }
    [Parameter] public IEnumerable<object>? Data { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public string? DownColor { get; set; }
    [Parameter] public string? CategoryField { get; set; }
    [Parameter] public string? OpenField { get; set; }
    [Parameter] public string? CloseField { get; set; }
    [Parameter] public string? HighField { get; set; }
    [Parameter] public string? LowField { get; set; }

    internal ChartSeriesTooltip? Tooltip { get; set; }

    private IEnumerable<object>? drawnData;

    protected override void OnParametersSet()
    {
        if (Chart is not null && !ReferenceEquals(drawnData, Data))
        {
            drawnData = Data;
            // Only the last series whose data changed is drawn, while Telerik draws every declared
            // series.
            Chart.Series = this;
            Chart.Refresh();
        }
    }

    internal double Read(object item, string? field) =>
        field is null ? 0 : Convert.ToDouble(item.GetType().GetProperty(field)?.GetValue(item) ?? 0d);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<ChartSeries>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", ChildContent);
        builder.CloseComponent();
    }
}

public class ChartSeriesTooltip : ComponentBase
{
    [CascadingParameter] private ChartSeries? Series { get; set; }
    [Parameter] public bool Visible { get; set; }
    [Parameter] public string? Background { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public RenderFragment<ChartSeriesTooltipTemplateContext>? Template { get; set; }

    protected override void OnParametersSet()
    {
        if (Series is not null)
        {
            Series.Tooltip = this;
        }
    }
}

public class TelerikChart : ComponentBase
{
    private const int CandleWidth = 10;
    private const int PlotHeight = 400;

    [Parameter] public string? Height { get; set; }
    [Parameter] public string? Width { get; set; }
    [Parameter] public EventCallback<ChartSeriesClickEventArgs> OnSeriesClick { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    internal ChartSeries? Series { get; set; }
    internal string? PlotBackground { get; set; }
    private object? selectedItem;

    public void Refresh() => InvokeAsync(StateHasChanged);

    private async Task ClickAsync(object item)
    {
        selectedItem = item;
        await OnSeriesClick.InvokeAsync(new ChartSeriesClickEventArgs { DataItem = item });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "k-chart");
        builder.AddAttribute(2, "style", $"width: {Width}; height: {Height}; overflow: auto");

        builder.OpenComponent<CascadingValue<TelerikChart>>(3);
        builder.AddComponentParameter(4, "Value", this);
        builder.AddComponentParameter(5, "IsFixed", true);
        builder.AddComponentParameter(6, "ChildContent", ChildContent);
        builder.CloseComponent();

        var items = Series?.Data?.ToList() ?? new List<object>();
        var drawn = items.Where(item => Series!.Read(item, Series.HighField) > 0).ToList();
        var high = drawn.Count > 0 ? drawn.Max(item => Series!.Read(item, Series.HighField)) : 1;
        var low = drawn.Count > 0 ? drawn.Min(item => Series!.Read(item, Series.LowField)) : 0;
        var range = high > low ? high - low : 1;
        double Y(double value) => (high - value) / range * (PlotHeight - 20) + 10;

        // No axes or axis labels are drawn in this stub, unlike Telerik's chart.
        builder.OpenElement(7, "svg");
        builder.AddAttribute(8, "width", Math.Max(items.Count * CandleWidth, CandleWidth));
        builder.AddAttribute(9, "height", PlotHeight);
        builder.AddAttribute(10, "style", $"background: {PlotBackground}");
        for (var i = 0; i < items.Count; i++)
        {
            var item = items[i];
            var open = Series!.Read(item, Series.OpenField);
            var close = Series.Read(item, Series.CloseField);
            if (Series.Read(item, Series.HighField) <= 0)
            {
                continue;
            }
            var x = i * CandleWidth + CandleWidth / 2;
            var color = close >= open ? Series.Color : Series.DownColor;
            builder.OpenElement(11, "g");
            builder.AddAttribute(12, "class", "k-candle");
            // The series tooltip shows only after a click here, where Telerik shows it on hover.
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create(this, () => ClickAsync(item)));
            builder.OpenElement(14, "line");
            builder.AddAttribute(15, "x1", x);
            builder.AddAttribute(16, "x2", x);
            builder.AddAttribute(17, "y1", Y(Series.Read(item, Series.HighField)));
            builder.AddAttribute(18, "y2", Y(Series.Read(item, Series.LowField)));
            builder.AddAttribute(19, "stroke", color);
            builder.CloseElement();
            builder.OpenElement(20, "rect");
            builder.AddAttribute(21, "x", x - CandleWidth / 2 + 1);
            builder.AddAttribute(22, "y", Y(Math.Max(open, close)));
            builder.AddAttribute(23, "width", CandleWidth - 2);
            builder.AddAttribute(24, "height", Math.Max(Math.Abs(Y(open) - Y(close)), 1));
            builder.AddAttribute(25, "fill", color);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        var tooltip = Series?.Tooltip;
        if (selectedItem is not null && tooltip is { Visible: true, Template: not null })
        {
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "k-chart-tooltip");
            builder.AddAttribute(28, "style", $"background: {tooltip.Background}; color: {tooltip.Color}");
            builder.AddContent(29, tooltip.Template(new ChartSeriesTooltipTemplateContext { DataItem = selectedItem }));
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
