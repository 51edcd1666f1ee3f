/*
 * Configures a horizontal bar chart from the shared chart parameters when the component
 * initializes, then leaves rendering to the base class. The nested Chart and XAxis initializers
 * fill in objects that ChartObject already exposes, while Title, YAxis, Tooltip and the rest are
 * replaced with new instances. Setting ContainerId and Initialized before the base call lets the
 * base render the container div and then draw the chart after the first render.
 */
using Allegiance.Blazor.Highcharts.Charts;
using Allegiance.Blazor.Highcharts.Options;
using Microsoft.AspNetCore.Components;

namespace BlazorClient.Client.Components
{
    public class BarComponent : HighchartsComponent
    {
        /// <summary>
        /// Used as the whole tooltip template; the HTML header, point and footer formats inherited
        /// from the base are not passed to the bar tooltip.
        /// </summary>
        [Parameter] public string TooltipFormat { get; set; }

        protected override Task OnInitializedAsync()
        {
            Console.WriteLine("BarComponent.OnInitializedAsync|> ContainerName:" + ContainerName);

            Graph = new ChartObject
            {
                Chart =
                {
                    Type = "bar",
                    StyledMode = false,
                    Animation = false,
                    Height = Height,
                    PlotBackgroundColor = PlotBackgroundColor,
                    BackgroundColor = BackgroundColor,
                    Style = new Style(){FontFamily = "Montserrat"}
                },
                Title = new Title()
                {
                    Text = Title,
                    Align = "left",
                    Enabled = true,
                    Style = new Style()
                    {
                        Color = "white",
                    }
                },
                XAxis =
                {
                    Categories = new List<object>(Categories),
                    GridLineWidth = 0,
                    LineWidth = 0
                },
                YAxis = new List<YAxis>(1)
                {
                    new()
                    {
                        // The value axis is anchored at zero and shows neither labels nor grid
                        // lines.
                        Min = 0,
                        Labels = new Labels()
                        {
                            Overflow = "justify",
                            Enabled = false
                        },
                        GridLineWidth = 0
                    }

                },
                Series = Series,
                Tooltip = new Tooltip()
                {
                    Format = TooltipFormat,
                },
                Navigation = new Navigation()
                {
                    ButtonOptions = new ButtonOptions
                    {
                        Enabled = false,
                    },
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
                }
            };

            // For ContainerName "sales" this gives "container_sales", the id the base uses for
            // both the div and the render call.
            ContainerId = "container_" + ContainerName;
            Initialized = true;

            return base.OnInitializedAsync();
        }
    }
}
