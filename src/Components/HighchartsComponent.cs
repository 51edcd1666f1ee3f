/*
 * Serves as the base component for the chart components: it holds the shared chart parameters,
 * renders an empty div sized to Height, and draws the chart into that div through the chart
 * service. A subclass must set Graph, ContainerId and Initialized during initialization. The div
 * is rendered only once Initialized is true, and the chart is drawn only on the first render,
 * after the div exists in the page. Later data changes go through UpdateSeriesAsync, which edits
 * the drawn chart's series by index instead of redrawing it.
 */
using Allegiance.Blazor.Highcharts.Charts;
using Allegiance.Blazor.Highcharts.Options;
using Allegiance.Blazor.Highcharts.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace BlazorClient.Client.Components
{
    public class HighchartsComponent : ComponentBase
    {
        [Inject] public IChartService ChartService { get; set; }
        [Inject] public IJSRuntime JsRuntime { get; set; }

        [Parameter] public string ContainerName { get; set; }
        [Parameter] public string? Title { get; set; }
        [Parameter] public List<string> Categories { get; set; }
        [Parameter] public List<SeriesElement> Series { get; set; }
        [Parameter] public string YAxisLabel { get; set; }
        [Parameter] public string PlotBackgroundColor { get; set; } = "transparent";
        [Parameter] public string BackgroundColor { get; set; } = "transparent";
        [Parameter] public int Height { get; set; } = 200;
        [Parameter] public int XTickInterval { get; set; } = 1;
        [Parameter] public int ToolTipValueDecimal { get; set; } = 2;
        [Parameter] public string ToolitpHeaderFormat { get; set; } = "<table><tr><th colspan=\"2\">{point.key}</th></tr>";
        [Parameter] public string ToolitpPointFormat { get; set; } = "<tr><td style=\"color: {series.color}\">{series.name}</td><td style=\"text-align: right\"><b>{point.y}</b></td></tr>";
        [Parameter] public string ToolitpFooterFormat { get; set; } = "</table>";
        [Parameter] public string ToolitpXDateFormat { get; set; } = "%B, %d";
        
        protected string ContainerId { get; set; } = string.Empty;
        protected ChartObject Graph { get; set; }
        /// <summary>
        /// Until this is true, BuildRenderTree emits nothing, so no container div exists.
        /// </summary>
        protected bool Initialized { get; set; } = false;

        // This method builds the chart.
        public async Task BuildChart()
        {
            var chartJson = Graph.Generate();
            await ChartService.RenderChart(ContainerId, chartJson);
        }
        
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Only the first render builds the chart; later renders, such as those that
            // StateHasChanged causes, leave the drawn chart in place.
            if (firstRender)
            {
                await BuildChart();
            }
        }

        /// <summary>
        /// Matches series by position: element i replaces the data of chart series i.
        /// </summary>
        public async Task UpdateSeriesAsync(List<SeriesElement> seriesData)
        {
            int i = 0;

            foreach (var element in seriesData)
            {
                Console.WriteLine(element);

                // Position decides the target: with two elements, the first goes to series 0 and
                // the second to series 1, and any extra chart series stay unchanged.
                await ChartObject.ChangeSeriesAtIndexAsync(JsRuntime, ContainerId, i, element.Data);
                i++;
            }

            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Initialized)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "id", ContainerId);
                builder.AddAttribute(2, "style", "height: " + Height + "px");
                builder.CloseElement();
            }
        }
    }
}
