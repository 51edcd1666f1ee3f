/*
 * Configures a line chart whose x axis type comes from a parameter and whose tooltip is an HTML
 * table, then hands rendering to the base class. Chart type is left unset, so the Highcharts
 * default line type applies, and unlike the other chart components the navigation buttons stay
 * enabled. UpdateAllSeries refills the Series lists that Graph references, then pushes each
 * series' data to the drawn chart by index.
 */
using Allegiance.Blazor.Highcharts.Charts;
using Allegiance.Blazor.Highcharts.Options;
using BlazorClient.Client.Models;
using Microsoft.AspNetCore.Components;

namespace BlazorClient.Client.Components
{
    public class LineComponent : HighchartsComponent
    {
        /// <summary>
        /// Passed straight to the x axis type, for example "datetime" when the points carry
        /// timestamps from UpdateAllSeries.
        /// </summary>
        [Parameter] public string XAxisType { get; set; }
        
        protected override async Task OnInitializedAsync()
        {
            Console.WriteLine("LineComponent.OnInitializedAsync|> ContainerName:" + ContainerName);
            Console.WriteLine("ToolitpHeaderFormat:" + ToolitpHeaderFormat);
            
            // Graph.Series is the same list object as the Series parameter, so when
            // UpdateAllSeries mutates that list, it also changes what Graph holds.
            Graph = new ChartObject
            {
                Chart =
                {
                    StyledMode = false,
                    Animation = false,
                    PlotBackgroundColor = PlotBackgroundColor,
                    BackgroundColor = BackgroundColor,
                    Style = new Style() { FontFamily = "Montserrat" },
                },
                Title = new Title()
                {
                    Text = Title,
                    Enabled = true,
                    Style = new Style()
                    {
                        Color = "white",
                    }
                },
                Series = Series,
                YAxis = new List<YAxis>(1)
                {
                    new()
                    {
                        Title = new Title()
                        {
                            Text = YAxisLabel,
                            Style = new Style()
                            {
                                Color = "Black"
                            }
                        },
                        Labels = new Labels()
                        {
                            Enabled = true,
                            Style = new Style()
                            {
                                Color = "white"
                            }
                        },
                        GridLineWidth = 1,
                        GridLineColor = "#A0A0A0",
                        TickPixelInterval = 100
                    }
                },
                XAxis =
                {
                    Type = XAxisType,
                    GridLineWidth = 1,
                    GridLineColor = "#A0A0A0",
                    LineWidth = 1,
                    
                    Labels = new Labels()
                    {
                        Style = new Style()
                        {
                            Color = "white"
                        }
                    }                   
                },
                Tooltip = new Tooltip()
                {
                    UseHTML = true,
                    HeaderFormat = ToolitpHeaderFormat,
                    PointFormat = ToolitpPointFormat,
                    FooterFormat = ToolitpFooterFormat,
                    XDateFormat = ToolitpXDateFormat,
                    ValueDecimals = ToolTipValueDecimal,
                },
                Legend = new Legend()
                {
                    ItemStyle = new Style()
                    {
                        Color = "white",
                    },
                },
                Credits = new Credits()
                {
                    Enabled = false,
                },
                Navigation = new Navigation()
                {
                    ButtonOptions = new ButtonOptions
                    {
                        Enabled = true,
                    },
                },
            };

            ContainerId = "container_" + ContainerName;
            Initialized = true;

            await base.OnInitializedAsync();
        }
        
        /// <summary>
        /// Every series is cleared first, then inner list i fills series i with [Timestamp, Value]
        /// pairs, so each inner list needs a series at the same index. With two series and one
        /// inner list holding points (1000, 5) and (2000, 7), series 0 becomes [[1000, 5], [2000,
        /// 7]] and series 1 is sent empty.
        /// </summary>
        public async Task UpdateAllSeries(List<List<ChartData>> dataList)
        {
            for (int i = 0; i < Series.Count; i++)
            {
                // Clear existing data
                Series[i].Data.Clear();
            }

            // Update each series with new data
            int seriesIndex = 0;
            foreach (var data in dataList)
            {
                foreach (var item in data)
                {
                    // Each point is stored as a two-element double array, which the chart reads as
                    // x and y.
                    Series[seriesIndex].Data.Add(new double[] { item.Timestamp, item.Value });
                }
                seriesIndex++;
            }
            
            // Sends all series, including cleared ones, so an emptied series is also emptied on
            // the drawn chart.
            await UpdateSeriesAsync(Series);
        }        
    }
}
