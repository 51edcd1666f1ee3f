// Stand-in for the Highcharts wrapper's option classes: only the options the client sets. Each
// property serializes under its Highcharts option name (camelCase); unset ones are left out.
namespace Allegiance.Blazor.Highcharts.Options;

public class Chart
{
    public string? Type { get; set; }
    public bool? StyledMode { get; set; }
    public bool? Animation { get; set; }
    public int? Height { get; set; }
    public string? PlotBackgroundColor { get; set; }
    public string? BackgroundColor { get; set; }
    public Style? Style { get; set; }
}

public class Style
{
    public string? FontFamily { get; set; }
    public string? FontSize { get; set; }
    public string? Color { get; set; }
}

public class Title
{
    public string? Text { get; set; }
    public string? Align { get; set; }
    public bool? Enabled { get; set; }
    public Style? Style { get; set; }
}

public class Labels
{
    public bool? Enabled { get; set; }
    public string? Overflow { get; set; }
    public int? Distance { get; set; }
    public Style? Style { get; set; }
}

public class XAxis
{
    public string? Type { get; set; }
    public List<object>? Categories { get; set; }
    public int? GridLineWidth { get; set; }
    public string? GridLineColor { get; set; }
    public int? LineWidth { get; set; }
    public int? TickInterval { get; set; }
    public Labels? Labels { get; set; }
}

public class YAxis
{
    public Title? Title { get; set; }
    public double? Min { get; set; }
    public double? Max { get; set; }
    public Labels? Labels { get; set; }
    public int? GridLineWidth { get; set; }
    public string? GridLineColor { get; set; }
    public int? LineWidth { get; set; }
    public int? TickPixelInterval { get; set; }
    public string? TickPosition { get; set; }
    public string? TickColor { get; set; }
    public int? TickWidth { get; set; }
    public List<PlotBands>? PlotBands { get; set; }
}

public class PlotBands
{
    public double? From { get; set; }
    public double? To { get; set; }
    public string? Color { get; set; }
    public int? Thickness { get; set; }
    public int? BorderWidth { get; set; }
    public string? BorderColor { get; set; }
}

public class SeriesElement
{
    public string? Type { get; set; }
    public string? Name { get; set; }
    public List<object> Data { get; set; } = new();
    public string? Color { get; set; }
    public string? BorderColor { get; set; }
    public int? YAxis { get; set; }
    public Marker? Marker { get; set; }
    public Tooltip? Tooltip { get; set; }
    public DataLabels? DataLabels { get; set; }
    public Dial? Dial { get; set; }
    public Pivot? Pivot { get; set; }
}

public class Marker
{
    public bool? Enabled { get; set; }
}

public class Tooltip
{
    public string? Format { get; set; }
    public bool? UseHTML { get; set; }
    public string? HeaderFormat { get; set; }
    public string? PointFormat { get; set; }
    public string? FooterFormat { get; set; }
    public string? XDateFormat { get; set; }
    public int? ValueDecimals { get; set; }
    public string? ValueSuffix { get; set; }
}

public class PlotOptions
{
    public PlotOptionsColumn? Column { get; set; }
}

public class PlotOptionsColumn
{
    public int? BorderRadius { get; set; }
}

public class Navigation
{
    public ButtonOptions? ButtonOptions { get; set; }
}

public class ButtonOptions
{
    public bool? Enabled { get; set; }
}

public class Legend
{
    public Style? ItemStyle { get; set; }
}

public class Credits
{
    public bool? Enabled { get; set; }
}

public class Pane
{
    public List<string>? Center { get; set; }
    public string? Size { get; set; }
    public int? StartAngle { get; set; }
    public int? EndAngle { get; set; }
    public List<Background>? Background { get; set; }
}

public class Background
{
    public int? BorderWidth { get; set; }
    public string? BackgroundColor { get; set; }
}

public class DataLabels
{
    public string? Format { get; set; }
    public int? BorderWidth { get; set; }
    public string? Color { get; set; }
    public string? BorderColor { get; set; }
    public Style? Style { get; set; }
}

public class Dial
{
    public string? Radius { get; set; }
    public string? BackgroundColor { get; set; }
    public int? BaseWidth { get; set; }
    public string? BaseLength { get; set; }
    public string? RearLength { get; set; }
    public string? BorderColor { get; set; }
    public int? BorderWidth { get; set; }
}

public class Pivot
{
    public string? BackgroundColor { get; set; }
    public int? Radius { get; set; }
}
