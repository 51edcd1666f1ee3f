// Stand-in for the Highcharts wrapper's chart service: draws a chart from its JSON options.
using Microsoft.JSInterop;

namespace Allegiance.Blazor.Highcharts.Services;

public interface IChartService
{
    Task RenderChart(string containerId, string chartJson);
}

public class ChartService : IChartService
{
    private readonly IJSRuntime _jsRuntime;

    public ChartService(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public async Task RenderChart(string containerId, string chartJson)
    {
        await _jsRuntime.InvokeVoidAsync("highchartsInterop.renderChart", containerId, chartJson);
    }
}
