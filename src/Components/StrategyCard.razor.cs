/*
 * Renders one trading strategy as a card: a header with the ticker logo, symbol, dates and a Trade
 * button, then a performance table, a sentiment gauge and a news bar chart. OnInitializedAsync
 * reads the one-day or seven-day news counts from Strategy, turns them into a gauge value and
 * chart series, and decides whether trading is disabled. BuildRenderTree then draws everything
 * from those computed fields rather than re-reading the raw sentiment. A Trade click is handed
 * back to the parent through OnTradeButtonPressed. Strategy must be set before initialization,
 * because it is dereferenced at once.
 */
using BlazorClient.Client.Services;
using ClientLibrary;
using ClientLibrary.Configurations;
using Data.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using SharedLibrary.Dto;

namespace BlazorClient.Client.Components;

public class StrategyCard : ComponentBase
{
    [Inject] AppConfiguration AppConfiguration { get; set; }

    [Parameter]
    public StrategyBriefDto Strategy { get; set; }

    /// <summary>
    /// Receives the symbol, the strategy date and the type, in that order, when Trade is clicked;
    /// if left unset, the click does nothing.
    /// </summary>
    [Parameter]
    public Action<string, DateTime, int> OnTradeButtonPressed { get; set; }

    [Parameter]
    public string BaseAddress { get; set; }

    [Parameter]
    public ScreenSize ScreenSize { get; set; }

    public double Sentiment { get; set; }
    public decimal Positive { get; set; }
    public decimal Negative { get; set; }

    public List<object> PositiveList { get; set; }
    public List<object> NegativeList { get; set; }
    public List<string> Categories { get; set; }
    public List<Allegiance.Blazor.Highcharts.Options.SeriesElement> Data { get; set; }

    /// <summary>
    /// Becomes true once the strategy's validity day has passed; it is set in OnInitializedAsync
    /// and rendered as the button's disabled attribute.
    /// </summary>
    private bool tradeDisabled = false;
    private BarComponent barComponent;
    /// <summary>
    /// Set only after the chart series are built; the bar chart is added to the render tree only
    /// while this is true.
    /// </summary>
    public bool Initialized { get; set; }
    protected override async Task OnInitializedAsync()
    {
        // Types 0 and 2 read the one-day figures; every other type value reads the seven-day ones.
        if (Strategy.Type == 2 || Strategy.Type == 0)
        {
            Positive = Strategy.Sentiment.Positive1d;
            Negative = Strategy.Sentiment.Negative1d;
            Sentiment = (double)Strategy.Sentiment.Sentiment1d;
        }
        else
        {
            Positive = Strategy.Sentiment.Positive7d;
            Negative = Strategy.Sentiment.Negative7d;
            Sentiment = (double)Strategy.Sentiment.Sentiment7d;
        }

        // With Positive above zero, the gauge input is replaced by the ratio Negative / Positive.
        // With Positive at zero, the DTO's own sentiment figure is kept, which also avoids a
        // division by zero.
        if (Positive > 0)
        {
            Sentiment = (double)Negative / (double)Positive; 
        }

        // Maps the input through arctangent onto a scale where higher means more positive: a ratio
        // of 0 gives 1, a ratio of 1 gives 0.5, and large ratios approach 0. For example, Positive
        // 30 and Negative 10 give a ratio of 0.333, an atan of 0.3217, and 0.3217 / 1.5708 =
        // 0.2048, so the gauge shows about 0.795. A negative input would give a value above 1.
        Sentiment = 1 - (Math.Atan(Sentiment) / (Math.PI / 2));


        PositiveList = new() { Positive };
        NegativeList = new() { Negative };
        Categories = new() { Strategy.Symbol };
        // Builds two single-value series, one per news polarity, against the single category
        // Symbol, so the chart shows one green bar and one red bar.
        Data = new() {
            new()
            {
                Name= "Positive News",
                Data = new() { Positive  },
                Color = "green"
            },
            new()
            {
                Data= new() { Negative },
                Name = "Negative News",
                Color = "red"
            }
        };


        // Compares only the date parts on the local clock, so trading stays enabled through the
        // whole ValidUntil day and is disabled from the next day.
        tradeDisabled = Strategy.ValidUntil.Date < DateTime.Now.Date;

        Initialized = true;
        await base.OnInitializedAsync();
    }

    void TradeButtonPressed()
    {
        OnTradeButtonPressed?.Invoke(Strategy.Symbol, Strategy.Date, Strategy.Type);
    }

    /// <summary>
    /// Sequence numbers are fixed per code position rather than counted at runtime. Every row of
    /// the performance loop reuses the same numbers, and the conditional blocks keep their own. The
    /// renderer's diffing relies on this, so any new element needs its own new literal.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card p-4 mb-4");

        // Header: logo and title, dates, trade button
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row pb-3");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-lg-4");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row align-items-center");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col-auto");
        builder.OpenElement(10, "img");
        // A symbol XYZ gives {BaseAddress}/img/tickers/XYZ.svg, so every ticker needs a matching
        // SVG under that path.
        builder.AddAttribute(11, "src", $"{BaseAddress}/img/tickers/{Strategy.Symbol}.svg");
        builder.AddAttribute(12, "height", "100");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n                ");
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "col-auto text-white");
        builder.OpenElement(16, "h2");
        builder.AddContent(17, Strategy.Symbol);
        builder.CloseElement();
        // The subtitle paragraph is emitted only when the extended title is non-empty.
        if (!string.IsNullOrEmpty(Strategy.SymbolExtendedTitle))
        {
            builder.OpenElement(18, "p");
            builder.AddAttribute(19, "class", "h3 mb-0 text-truncate");
            builder.AddContent(20, Strategy.SymbolExtendedTitle);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(21, "\r\n        ");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "col-lg-6 d-flex align-items-center my-3 my-lg-0");
        builder.OpenElement(24, "table");
        builder.AddAttribute(25, "class", "table table-responsive table-bordered ad-table-small ad-table-transparent align-middle mb-0");
        builder.AddMarkupContent(26, "<thead><tr><th>Date</th>\r\n                        <th>Valid To</th>\r\n                        <th>Strategy</th></tr></thead>\r\n                ");
        builder.OpenElement(27, "tbody");
        builder.OpenElement(28, "tr");
        builder.OpenElement(29, "td");
        // The slashes in this custom format are replaced by the current culture's date separator.
        builder.AddContent(30, Strategy.Date.ToString("dd/MM/yyyy"));
        builder.CloseElement();
        builder.AddMarkupContent(31, "\r\n                        ");
        builder.OpenElement(32, "td");
        builder.AddContent(33, Strategy.ValidUntil.ToString("dd/MM/yyyy"));
        builder.CloseElement();
        builder.AddMarkupContent(34, "\r\n                        ");
        builder.OpenElement(35, "td");
        builder.AddContent(36, Strategy.StrategyName);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(37, "\r\n        ");
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "col-lg-2 d-flex align-items-center");
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "mx-auto");
        builder.OpenElement(42, "button");
        builder.AddAttribute(43, "class", "k-button k-button-solid k-rounded-md k-button-md k-button-solid-base ad-k-button-brand ad-k-button-xl");
        // Wraps TradeButtonPressed in a callback tied to this component, so the click is
        // dispatched through it and the component re-renders afterwards.
        builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TradeButtonPressed));
        // When the value is false, Blazor leaves out the disabled attribute entirely.
        builder.AddAttribute(45, "disabled", tradeDisabled);
        builder.AddContent(46, "Trade");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        // Body: performance table, sentiment gauge, news chart
        builder.AddMarkupContent(47, "\r\n\r\n    ");
        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "row");

        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "col-lg-4");
        builder.OpenElement(52, "table");
        builder.AddAttribute(53, "class", "table table-bordered ad-table-transparent ad-table-small");
        builder.AddMarkupContent(54, "<thead><tr><th>Days</th>\r\n                        <th>Strategy</th>\r\n                        <th>Market</th>\r\n                        <th>Delta</th></tr></thead>\r\n                ");
        builder.OpenElement(55, "tbody");
        // Performances must not be null; an empty list renders only the header row.
        foreach (PerformanceDto performance in Strategy.Performances)
        {
            builder.OpenElement(56, "tr");
            builder.OpenElement(57, "td");
            builder.AddContent(58, performance.Title);
            builder.CloseElement();
            builder.AddMarkupContent(59, "\r\n                            ");
            builder.OpenElement(60, "td");
            // P2 shows a fraction as a percentage with two decimals, so 0.0123 appears as about
            // 1.23 %.
            builder.AddContent(61, performance.Strategy.ToString("P2"));
            builder.CloseElement();
            builder.AddMarkupContent(62, "\r\n                            ");
            builder.OpenElement(63, "td");
            builder.AddContent(64, performance.Market.ToString("P2"));
            builder.CloseElement();
            builder.AddMarkupContent(65, "\r\n                            ");
            builder.OpenElement(66, "td");
            builder.AddContent(67, performance.Delta.ToString("P2"));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(68, "\r\n\r\n        ");
        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "text-white col-lg-4");
        builder.OpenComponent<GaugeComponent>(71);
        // The container name combines symbol and type so that several cards can share one page;
        // two cards with the same symbol and type would get the same name.
        builder.AddComponentParameter(72, "ContainerName", $"Gauge_{Strategy.Symbol}_{Strategy.Type}");
        builder.AddComponentParameter(73, "Value", Sentiment);
        builder.AddComponentParameter(74, "TooltipFormat", "{series.name}:{y}");
        builder.AddComponentParameter(75, "PlotBackgroundColor", "transparent");
        builder.AddComponentParameter(76, "BackgroundColor", "transparent");
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(77, "\r\n\r\n        ");
        builder.OpenElement(78, "div");
        builder.AddAttribute(79, "class", "col-lg-4");
        // Leaves the chart out until OnInitializedAsync has filled Data and Categories.
        if (Initialized)
        {
            builder.OpenComponent<BarComponent>(80);
            builder.AddComponentParameter(81, "ContainerName", $"Bar_{Strategy.Symbol}_{Strategy.Type}");
            builder.AddComponentParameter(82, "Title", "News");
            builder.AddComponentParameter(83, "Series", Data);
            builder.AddComponentParameter(84, "PlotBackgroundColor", "transparent");
            builder.AddComponentParameter(85, "BackgroundColor", "transparent");
            builder.AddComponentParameter(86, "TooltipFormat", "{series.name}:{y}");
            builder.AddComponentParameter(87, "Categories", Categories);
            // Stores the rendered chart instance in barComponent after each render.
            builder.AddComponentReferenceCapture(88, component => barComponent = (BarComponent)component);
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseElement();
    }
}
/// <summary>
/// Four screen-size steps, numbered 0 to 3 in declared order from XSmall to Large.
/// </summary>
public enum ScreenSize
{
    XSmall,
    Small,
    Medium,
    Large
};
