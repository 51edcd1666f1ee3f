/*
 * Builds a semicircular gauge that shows the Value parameter as a needle against three colored
 * bands spanning 0 to 1, then leaves rendering to the base class. Unlike the other chart
 * components, it ignores the inherited Series, Categories and Title parameters and builds its own
 * single series from Value. The value is captured once at initialization, so changing it later
 * means pushing new data through the base's series update, where index 0 addresses this series.
 */
using Allegiance.Blazor.Highcharts.Charts;
using Allegiance.Blazor.Highcharts.Options;
using Microsoft.AspNetCore.Components;

namespace BlazorClient.Client.Components
{
    public class GaugeComponent : HighchartsComponent
    {
        /// <summary>
        /// Expected on the 0 to 1 scale of the value axis; it is rounded to two decimals before
        /// charting.
        /// </summary>
        [Parameter] public double Value { get; set; }
        /// <summary>
        /// The chart-level tooltip template; the series itself only adds an empty value suffix.
        /// </summary>
        [Parameter] public string TooltipFormat { get; set; }
        
        protected override Task OnInitializedAsync()
        {
            Console.WriteLine("GaugeComponent.OnInitializedAsync|> ContainerName:" + ContainerName);

            // Unlike the other components, Chart is replaced with a new instance here rather than
            // filled in, and the title is blanked and disabled.
            Graph = new ChartObject
            {
                Chart = new Chart()
                {
                    Type = "gauge",
                    StyledMode = false,
                    Animation = false,
                    Height = Height,
                    PlotBackgroundColor = PlotBackgroundColor,
                    BackgroundColor = BackgroundColor,
                    Style = new Style(){FontFamily = "Montserrat"},
                },
                Title = new Title()
                {
                    Text = "",
                    Enabled = false
                },
                Pane = new Pane()
                {
                    Center = new List<string>(2)
                    {
                        "50%",
                        "75%"
                    },
                    Size = "80%",
                    StartAngle = -90,
                    EndAngle = 90,
                    Background = new List<Background>(3)
                    {
                        new Background()
                        {
                            // A center at 50% across and 75% down, with angles from -90 to 90,
                            // draws the top half of a circle lowered toward the bottom. The three
                            // borderless transparent backgrounds keep the pane itself invisible.
                            BorderWidth = 0,
                            BackgroundColor = "transparent"
                        },
                        new Background()
                        {
                            BorderWidth = 0,
                            BackgroundColor = "transparent"
                        },
                        new Background()
                        {
                            BorderWidth = 0,
                            BackgroundColor = "transparent"
                        }
                    }
                },

                // the value axis
                YAxis = new List<YAxis>(1)
                {
                    new()
                    {
                        // The axis runs from 0 to 1, with ticks spaced about every 72 pixels.
                        // Ticks are drawn inside in white, two pixels wide, with 14-pixel labels
                        // placed 20 pixels away.
                        Min = 0,
                        Max = 1,

                        TickPixelInterval = 72,
                        TickPosition = "inside",
                        TickColor = "#FFFFFF",
                        TickWidth = 2,
                        Labels = new Labels()
                        {
                            Distance = 20,
                            Style = new Style()
                            {
                                FontSize = "14px",
                                Color = "#FFFFFF"
                            }
                        },
                        LineWidth = 0,
                        PlotBands = new List<PlotBands>(3)
                        {
                            new()
                            {
                                // Three touching bands split the range into thirds: 0 to 0.33 is
                                // red, 0.33 to 0.66 is yellow and 0.66 to 1 is green. Each band is
                                // 20 pixels thick with a white one-pixel border. A Value of 0.5
                                // lands in yellow, and 0.8 lands in green.
                                From = 0,
                                To = 0.33,
                                Color = "red",
                                Thickness = 20,
                                BorderWidth = 1,
                                BorderColor = "white",
                                
                            },
                            new()
                            {
                                From = 0.33,
                                To = 0.66,
                                Color = "yellow",
                                Thickness = 20,
                                BorderWidth = 1,
                                BorderColor = "white",
                            },
                            new()
                            {
                                From = 0.66,
                                To = 1,
                                Color = "green",
                                Thickness = 20,
                                BorderWidth = 1,
                                BorderColor = "white",
                            }
                        }
                    }
                },
                Series = new List<SeriesElement>(1)
                {
                    new()
                    {
                        // The single series holds Math.Round(Value, 2), so 0.4567 becomes 0.46,
                        // and the {y} data label prints that rounded number in white 16-pixel
                        // text. The white dial reaches 70% of the radius with no base or rear
                        // extension, around a white pivot of radius 6.
                        Name = "Sentiment",
                        Data = new List<object>(1)
                        {
                            Math.Round(Value, 2)
                        },
                        Tooltip = new Tooltip()
                        {
                            ValueSuffix = ""
                        },
                        DataLabels = new DataLabels()
                        {
                            Format = "{y}",
                            BorderWidth = 0,
                            Color = "#FFFFFF",
                            BorderColor = "#FFFFFF",
                            Style = new Style()
                            {
                                FontSize = "16px"
                            }
                        },
                        Dial = new Dial()
                        {
                            Radius = "70%",
                            BackgroundColor = "white",
                            BaseWidth = 12,
                            BaseLength = "0%",
                            RearLength = "0%",
                            BorderColor = "white",
                            BorderWidth = 1
                        },
                        Pivot = new Pivot()
                        {
                            BackgroundColor = "white",
                            Radius = 6
                        },
                    }
                },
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
                Credits = new Credits()
                {
                    Enabled = false,
                },
                
            };
            
            // ContainerName "mood" gives "container_mood"; this id ties the div to the chart
            // render.
            ContainerId = "container_" + ContainerName;
            Initialized = true;

            return base.OnInitializedAsync();
        }
    }
}
