/*
 * Serves the authorized strategies page, which shows one-day, three-day and weekly strategy briefs
 * for today, each with sentiment data, as tabs of strategy cards. OnInitialized sets the title and
 * caches the API base address. OnInitializedAsync then registers for user changes, sets the user
 * and fills the three lists one after another, attaching sentiment to each brief before clearing
 * the loading flag. BuildRenderTree shows a loading indicator until that flag clears. After that
 * it shows the tabs, whose cards call Trade to open the trade page. StockDataPoint is a separate
 * holder for one price bar.
 */
using BlazorClient.Client.Components;
using BlazorClient.Client.Services;
using BlazorClient.Client.Shared;
using ClientLibrary.Application;
using ClientLibrary.Configurations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SharedLibrary.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace BlazorClient.Client.Pages
{
    [Authorize(Roles = "Admin,BXTUser")]
    [Route("/strategies")]
    public class Strategies : ComponentBase, IDisposable
    {
        private const string BriefHeadingClass = "display-4 fw-bold ad-grad ad-grad-gb ad-display d-inline-block py-3";

        private const string NoStrategiesMarkup =
            "<div>\r\n                        No strategies are available. Did you select at least a stock in the <a href=\"/settings\">Settings</a> page?\r\n                    </div>";

        /// <summary>
        /// Starts true so the first render shows the loading indicator; it becomes false only after
        /// all three lists and their sentiments have been fetched.
        /// </summary>
        private bool _isLoading = true;
        /// <summary>
        /// Starts empty and is replaced wholesale by the fetch result; the tabs read these lists
        /// only once loading has finished.
        /// </summary>
        private List<StrategyBriefDto> oneDayStrategies = new List<StrategyBriefDto>();
        private List<StrategyBriefDto> threeDayStrategies = new List<StrategyBriefDto>();
        private List<StrategyBriefDto> weeklyStrategies = new List<StrategyBriefDto>();

        /// <summary>
        /// Passed unawaited to AppManager.SetUserAsync, which resolves the current user from it.
        /// </summary>
        [CascadingParameter]
        private Task<AuthenticationState> AuthenticationStateTask { get; set; }
        [Inject]
        private IDataService DataService { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [Inject]
        private AppConfiguration AppConfiguration { get; set; }
        [Inject]
        private ApplicationManager AppManager { get; set; }
        [Inject]
        private PageTitleService TitleService { get; set; }

        protected override void OnInitialized()
        {
            TitleService.SetPageTitle("Strategies");
            // Cached once here and handed to every StrategyCard as its BaseAddress.
            _baseAddress = AppConfiguration.ApiConfiguration.BaseUrl;
            base.OnInitialized();
        }

        private string _baseAddress;

        protected override async Task OnInitializedAsync()
        {
            // The handler is removed in Dispose; without that, the manager's event would keep a
            // reference to this page after it is gone.
            AppManager.OnUserChange += OnUserChange;
            await AppManager.SetUserAsync(AuthenticationStateTask);

            // An eight-digit year-month-day string from the local clock, used as the request date
            // for all three lists.
            string date = DateTime.Now.ToString("yyyyMMdd");

            // Get one day strategies
            oneDayStrategies = await DataService.GetStrategies("BXT", date, 0);
            // The integer argument picks the list: 0 fills the one-day tab, 2 the three-day tab
            // and 1 the weekly tab. Briefs are enriched one at a time, each awaited in turn. Null
            // entries get no sentiment.
            foreach (var sbDto in oneDayStrategies)
            {
                if (sbDto != null)
                {
                    var symbol = sbDto.Symbol;
                    // Sentiment is looked up by the brief's own date, which need not match the
                    // request date.
                    var sentDate = sbDto.Date.ToString("yyyyMMdd");
                    try
                    {
                        sbDto.Sentiment = await DataService.GetSentiment(sentDate, symbol);
                    }
                    catch
                    {
                        // Any failure is caught and replaced with an empty SentimentDto, so one
                        // bad lookup neither aborts the page load nor leaves Sentiment unset.
                        sbDto.Sentiment = new SentimentDto();
                    }
                }
            }

            // Get three day strategies
            threeDayStrategies = await DataService.GetStrategies("BXT", date, 2);
            // Same per-brief enrichment and fallback as the one-day loop.
            foreach (var sbDto in threeDayStrategies)
            {
                if (sbDto != null)
                {
                    var symbol = sbDto.Symbol;
                    var sentDate = sbDto.Date.ToString("yyyyMMdd");
                    try
                    {
                        sbDto.Sentiment = await DataService.GetSentiment(sentDate, symbol);
                    }
                    catch
                    {
                        sbDto.Sentiment = new SentimentDto();
                    }
                }
            }

            // Get weekly strategies
            weeklyStrategies = await DataService.GetStrategies("BXT", date, 1);
            // Same enrichment as above; this loop also logs each sentiment to the console.
            foreach (var sbDto in weeklyStrategies)
            {
                if (sbDto != null)
                {
                    var symbol = sbDto.Symbol;
                    var sentDate = sbDto.Date.ToString("yyyyMMdd");
                    try
                    {
                        sbDto.Sentiment = await DataService.GetSentiment(sentDate, symbol);
                    }
                    catch
                    {
                        sbDto.Sentiment = new SentimentDto();
                    }

                    Console.WriteLine($"sentiment:{sbDto.Sentiment}");
                }
            }

            _isLoading = false;
            // Requests a re-render so the tabs replace the loading indicator.
            StateHasChanged();
        }
        /// <summary>
        /// Passed to each StrategyCard as its trade callback. For example, symbol "ABC" with
        /// strategyType 2 navigates to
        /// trade?Symbol=ABC&amp;Date=&lt;yyyyMMdd&gt;&amp;Strategytype=2.
        /// </summary>
        private void Trade(string symbol, DateTime date, int strategyType)
        {
            Console.WriteLine($"Trade:|> symbol:{symbol} date:{date:yyyyMMdd} StrategyType:{strategyType}");
            NavigationManager.NavigateTo($"trade?Symbol={symbol}&Date={date:yyyyMMdd}&Strategytype={strategyType}");
        }

        /// <summary>
        /// Re-renders whenever AppManager raises OnUserChange.
        /// </summary>
        private void OnUserChange()
        {
            StateHasChanged();
        }

        public void Dispose()
        {
            AppManager.OnUserChange -= OnUserChange;
        }

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diffing can match elements across
        /// renders. The outer container is always emitted, and its content switches on _isLoading.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "BXT - Trading")));
            builder.CloseComponent();

            builder.AddMarkupContent(3,
                $"<div class=\"container\"><h1 class=\"{BriefHeadingClass}\"><i class=\"bi bi-browser-safari me-3\"></i>Trading Brief</h1></div>");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "container");
            if (!_isLoading)
            {
                builder.AddMarkupContent(6,
                    "<div class=\"strategies-intro mb-4\"><p class=\"h4\">Your Co-Driver is ready to help you trading fearless.</p>\r\n            <p class=\"h5\">Let's analyse together some statistics: have a look, then decide what we can do today.</p></div>");

                builder.OpenComponent<TelerikTabStrip>(7);
                // Keeps each tab's content rendered when the user switches tabs, so cards are not
                // rebuilt.
                builder.AddComponentParameter(8, "PersistTabContent", true);
                // Index 1 is the second tab added below, so the Three Days tab opens first.
                builder.AddComponentParameter(9, "ActiveTabIndex", 1);
                builder.AddAttribute(10, "ChildContent", (RenderFragment)(tabsBuilder =>
                {
                    // Each helper call reuses sequence numbers 0–8. The regions give each call its
                    // own numbering scope, so the three tabs do not collide in the diff.
                    tabsBuilder.OpenRegion(11);
                    RenderStrategyTab(tabsBuilder, "One Day", "One Day Brief", oneDayStrategies);
                    tabsBuilder.CloseRegion();

                    tabsBuilder.OpenRegion(12);
                    RenderStrategyTab(tabsBuilder, "Three Days", "Three Days Brief", threeDayStrategies);
                    tabsBuilder.CloseRegion();

                    tabsBuilder.OpenRegion(13);
                    RenderStrategyTab(tabsBuilder, "Weekly", "Weekly Brief", weeklyStrategies);
                    tabsBuilder.CloseRegion();
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "row justify-content-center");
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "col-auto");
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "ad-loading-margin");
                builder.OpenComponent<LoadingIndicator>(20);
                builder.AddComponentParameter(21, "LoadingText", "Loading your Strategies...");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Adds one tab with a heading and one StrategyCard per brief.
        /// </summary>
        private void RenderStrategyTab(RenderTreeBuilder builder, string title, string heading, List<StrategyBriefDto> strategies)
        {
            builder.OpenComponent<TabStripTab>(0);
            builder.AddComponentParameter(1, "Title", title);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(tabBuilder =>
            {
                tabBuilder.AddMarkupContent(3, $"<h2 class=\"{BriefHeadingClass}\">{heading}</h2>");
                // An empty list shows the notice pointing to Settings, and the loop that follows
                // then adds nothing.
                if (strategies.Count == 0)
                {
                    tabBuilder.AddMarkupContent(4, NoStrategiesMarkup);
                }
                foreach (var strategy in strategies)
                {
                    tabBuilder.OpenComponent<StrategyCard>(5);
                    tabBuilder.AddComponentParameter(6, "BaseAddress", _baseAddress);
                    // Every card receives the same Trade method; the card supplies the symbol,
                    // date and strategy type.
                    tabBuilder.AddComponentParameter(7, "OnTradeButtonPressed", new Action<string, DateTime, int>(Trade));
                    tabBuilder.AddComponentParameter(8, "Strategy", strategy);
                    tabBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }
    /// <summary>
    /// Plain holder for one price bar: date, open, close, high, low and volume.
    /// </summary>
    public class StockDataPoint
    {

        public StockDataPoint() { }
        /// <summary>
        /// Volume is taken as an int but stored in a double property.
        /// </summary>
        public StockDataPoint(DateTime date, double open, double close, double high, double low, int volume)
        {
            Date = date;
            Open = open;
            Close = close;
            High = high;
            Low = low;
            Volume = volume;
        }
        public DateTime Date { get; set; }
        public double Open { get; set; }
        public double Close { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Volume { get; set; }
    }
}
