/*
 * Configures a column chart with gridded, white-labelled axes and an HTML table tooltip, then
 * hands rendering to the base class. Everything is read from the inherited parameters once, during
 * initialization, so later parameter changes do not rebuild Graph; data changes go through the
 * base's series update instead. ContainerId and Initialized must be set before the base call so
 * that the first render emits the target div.
 */
using Allegiance.Blazor.Highcharts.Charts;
using Allegiance.Blazor.Highcharts.Options;

namespace BlazorClient.Client.Components
{
    public class ColumnComponent : HighchartsComponent
    {
        protected override async Task OnInitializedAsync()
        {
            // XTickInterval sets the category spacing on the x axis: with the default 1 every
            // category gets a tick, and with 2 every second one does. The tooltip builds a table
            // from the base formats, with one row per series under a header holding the point key.
            // Values show to ToolTipValueDecimal places, so with the default 2, 3.14159 shows as
            // 3.14. Column corners are rounded with a radius of 25.
            Console.WriteLine("ColumnComponent.OnInitializedAsync|> ContainerName:" + ContainerName);
            
            // Categories must be non-null; the axis gets a copy of it typed as objects.
            Graph = new ChartObject
            {
                Chart =
                {
                    Type = "column",
                    StyledMode = false,
                    Animation = false,
                    Height = Height,
                    PlotBackgroundColor = PlotBackgroundColor,
                    BackgroundColor = BackgroundColor,
                    Style = new Style() { FontFamily = "Montserrat" },
                },
                Title = new Title()
                {
                    Text = Title,
                    Align = "center",
                    Enabled = true,
                    Style = new Style()
                    {
                        Color = "white",
                    }
                },
                XAxis =
                {
                    Categories = new List<object>(Categories),
                    GridLineWidth = 1,
                    GridLineColor = "#A0A0A0",
                    LineWidth = 1,
                    TickInterval = XTickInterval,
                    Labels = new Labels()
                    {
                        Style = new Style()
                        {
                            Color = "White"
                        }
                    }
                },
                YAxis =
                {
                    new()
                    {
                        // The y axis title comes from YAxisLabel, and a TickPixelInterval of 100
                        // asks for roughly one tick per 100 pixels of axis length.
                        Title = new Title()
                        {
                            Text = YAxisLabel,
                            Style = new Style()
                            {
                                Color = "white"
                            }
                        },
                        Labels = new Labels()
                        {
                            Enabled = true,
                            Distance = 5,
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
                Series = Series,
                Tooltip = new Tooltip()
                {
                    UseHTML = true,
                    HeaderFormat = ToolitpHeaderFormat,
                    PointFormat = ToolitpPointFormat,
                    FooterFormat = ToolitpFooterFormat,
                    XDateFormat = ToolitpXDateFormat,
                    ValueDecimals = ToolTipValueDecimal
                },
                PlotOptions =
                {
                    Column = new PlotOptionsColumn
                    {
                        BorderRadius = 25
                    },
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

            // The prefix plus ContainerName yields the DOM id shared by the div and the render
            // call; two instances with the same ContainerName would get the same id.
            ContainerId = "container_" + ContainerName;
            Initialized = true;

            await base.OnInitializedAsync();
        }
    }
}
