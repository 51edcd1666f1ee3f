// Stand-in for Telerik UI for Blazor: the enums the client names.
namespace Telerik.Blazor
{
    public enum ButtonType
    {
        Submit,
        Button
    }
}

namespace Telerik.FontIcons
{
    public enum FontIcon
    {
        Dollar
    }
}

namespace Telerik.Blazor.Components
{
    public enum ChartSeriesType
    {
        Candlestick
    }

    public enum ChartCategoryAxisType
    {
        Date
    }

    public enum ChartCategoryAxisBaseUnit
    {
        Minutes
    }
}
