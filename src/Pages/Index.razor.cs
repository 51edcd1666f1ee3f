/*
 * Renders an authenticated dashboard page whose three tabs (one day, three days, weekly) each show
 * a month selector, three return statistics and a column chart of per-day PL values. On init it
 * resolves the current user, fills previous/next month labels for all three tabs and fetches only
 * the three-day data, which matches the default tab. Switching tabs or months calls the matching
 * loader, which fetches a DashboardHighchartsDto by strategy type and turns its PlTable into chart
 * series. Each DashboardInfo object is shared by reference between the render code and the month
 * handlers, which change it in place. A Loading flag swaps the tab strip for a loading indicator
 * while a fetch runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Allegiance.Blazor.Highcharts.Options;
using BlazorClient.Client.Components;
using BlazorClient.Client.Services;
using BlazorClient.Client.Shared;
using BlazorClient.Client.Utils;
using ClientLibrary.Application;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using SharedLibrary.Dto;
using Telerik.Blazor.Components;

namespace BlazorClient.Client.Pages
{
    /// <summary>
    /// A user in either of the two roles may open the page, which answers at both the root route
    /// and /dashboard.
    /// </summary>
    [Authorize(Roles = "Admin,BXTUser")]
    [Route("/")]
    [Route("/dashboard")]
    public class Index : ComponentBase
    {
        #region Parameters

        /// <summary>
        /// Supplied by an ancestor cascading auth component and passed unchanged to
        /// ApplicationManager.SetUserAsync during init.
        /// </summary>
        [CascadingParameter] private Task<AuthenticationState> AuthenticationStateTask { get; set; }

        #endregion

        #region Injections

        /// <summary>
        /// After SetUserAsync completes, its Username property supplies the name in the greeting
        /// card.
        /// </summary>
        [Inject] public ApplicationManager ApplicationManager { get; set; }

        [Inject] private IDataService DataService { get; set; }

        [Inject] private IJSRuntime JsRuntime { get; set; }

        [Inject] private PageTitleService TitleService { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Raw data per tab as returned by DataService; the matching Data* series lists and the
        /// statistic cards are built from these.
        /// </summary>
        DashboardHighchartsDto DashboardHighchartsDataWeek { get; set; }
        DashboardHighchartsDto DashboardHighchartsData3Day { get; set; }
        DashboardHighchartsDto DashboardHighchartsData1Day { get; set; }

        /// <summary>
        /// One navigation state per tab holding the selected month, its display name, neighbouring
        /// month names and whether moving forward is allowed.
        /// </summary>
        public DashboardInfo DashboardInfoWeek { get; set; } = new DashboardInfo();
        public DashboardInfo DashboardInfo3Day { get; set; } = new DashboardInfo();
        public DashboardInfo DashboardInfo1Day { get; set; } = new DashboardInfo();

        /// <summary>
        /// Month names always come from this fixed US English culture, whatever culture the browser
        /// uses.
        /// </summary>
        public CultureInfo CultureInfo { get; set; } = new CultureInfo(name: "en-US");

        /// <summary>
        /// Filled by component reference capture when each tab's chart renders.
        /// </summary>
        ColumnComponent Chart1Day { get; set; }
        ColumnComponent Chart3Day { get; set; }
        ColumnComponent ChartWeek { get; set; }

        public List<SeriesElement> Data1Day { get; set; }
        public List<SeriesElement> Data3Day { get; set; }
        public List<SeriesElement> DataWeek { get; set; }

        /// <summary>
        /// Starts true so the first render shows the loading indicator until init has fetched the
        /// three-day data.
        /// </summary>
        public bool Loading { get; set; } = true;
        
        /// <summary>
        /// Index 1 is the second tab, "Three Days", which is the only data loaded during init.
        /// </summary>
        private int ActiveTabIndex { get; set; } = 1;

        /// <summary>
        /// Highcharts tooltip templates: the header opens an HTML table keyed by the point, each
        /// series adds a row with its colour, name and y value, and the footer closes the table.
        /// </summary>
        readonly string TooltipHeaderFormat = @"<table><tr><th colspan=""2"">{point.key}</th></tr>";
        readonly string TooltipPointFormat = @"<tr><td style=""color: {series.color}"">{series.name}</td><td style=""text-align: right""><b>{point.y}</b></td></tr>";
        readonly string TooltipFooterFormat = @"</table>";

        #endregion

        /// <summary>
        /// Page init
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            TitleService.SetPageTitle("Dashboard");
            // Awaited before anything else so the user is set up before any data is requested.
            await ApplicationManager.SetUserAsync(AuthenticationStateTask);

            // MonthName is not set here; only PrevMonth and NextMonth assign it.
            SetMonths(DashboardInfoWeek);
            SetMonths(DashboardInfo3Day);
            SetMonths(DashboardInfo1Day);

            // Only the three-day tab is fetched now; the other tabs fetch their data when they are
            // selected.
            await LoadChart3Day(DateTime.Now);

            Loading = false;
            // Called explicitly so the page leaves the loading state as soon as the data is ready.
            StateHasChanged();
            // Calls a global JavaScript function named listCookies; if the page does not define
            // it, the call throws a JSException.
            await JsRuntime.InvokeVoidAsync("listCookies");
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Load Highcharts Data 3 Days
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        async Task LoadChart3Day(DateTime date)
        {
            // Strategy type 2 selects the three-day data; across the three loaders 0 is one day, 1
            // is week and 2 is three days.
            DashboardHighchartsData3Day = await DataService.GetHighchartData(date, strategyType: 2);

            List<SeriesElement> seriesList = new List<SeriesElement>();

            // count is both the index of the series just added and the colour index, so
            // SerieColors.Color must hold at least one entry per PlTable key.
            int count = 0;
            // Builds one series per key in dictionary enumeration order, naming it by the key and
            // giving the fill and border the same colour.
            foreach (var item in DashboardHighchartsData3Day.PlTable.Keys)
            {
                List<double> plList = DashboardHighchartsData3Day.PlTable[item];

                seriesList.Add(new SeriesElement()
                {
                    Name = item,
                    Data = new List<object>(),
                    Color = SerieColors.Color[count],
                    BorderColor = SerieColors.Color[count]
                });
                // Values are boxed into the object list because SeriesElement.Data is typed
                // List<object>.
                foreach (var pl in plList)
                {
                    seriesList[count].Data.Add(pl);
                }
                count++;
            }

            // Keeps only the first SymbolList.Count series in key order. For example, with 4 keys
            // and 3 symbols, the fourth series is dropped. The count must not exceed the number of
            // keys.
            Data3Day = new();
            for (int i = 0; i < DashboardHighchartsData3Day.SymbolList.Count; i++)
            {
                Data3Day.Add(seriesList[i]);
            }
        }

        /// <summary>
        /// Load Highcharts Data 1 Day
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        async Task LoadChart1Day(DateTime date)
        {
            // Same steps as LoadChart3Day, using strategy type 0 and storing into the one-day
            // fields.
            DashboardHighchartsData1Day = await DataService.GetHighchartData(date, strategyType: 0);

            List<SeriesElement> seriesList = new List<SeriesElement>();

            int count = 0;
            foreach (var item in DashboardHighchartsData1Day.PlTable.Keys)
            {
                List<double> plList = DashboardHighchartsData1Day.PlTable[item];

                seriesList.Add(new SeriesElement()
                {
                    Name = item,
                    Data = new List<object>(),
                    Color = SerieColors.Color[count],
                    BorderColor = SerieColors.Color[count]
                });
                foreach (var pl in plList)
                {
                    seriesList[count].Data.Add(pl);
                }
                count++;
            }

            // Assigned a new list so the chart receives a new Series reference rather than a
            // changed copy of the old one.
            Data1Day = new();
            for (int i = 0; i < DashboardHighchartsData1Day.SymbolList.Count; i++)
            {
                Data1Day.Add(seriesList[i]);
            }
        }

        /// <summary>
        /// Load Highcharts Data Week
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        async Task LoadChartWeek(DateTime date)
        {
            // Same steps as LoadChart3Day, using strategy type 1 and storing into the week fields.
            DashboardHighchartsDataWeek = await DataService.GetHighchartData(date, strategyType: 1);

            List<SeriesElement> seriesList = new List<SeriesElement>();

            int count = 0;
            foreach (var item in DashboardHighchartsDataWeek.PlTable.Keys)
            {
                List<double> plList = DashboardHighchartsDataWeek.PlTable[item];

                seriesList.Add(new SeriesElement()
                {
                    Name = item,
                    Data = new List<object>(),
                    Color = SerieColors.Color[count],
                    BorderColor = SerieColors.Color[count]
                });
                foreach (var pl in plList)
                {
                    seriesList[count].Data.Add(pl);
                }
                count++;
            }

            DataWeek = new();
            for (int i = 0; i < DashboardHighchartsDataWeek.SymbolList.Count; i++)
            {
                DataWeek.Add(seriesList[i]);
            }
        }

        /// <summary>
        /// Handle change tab index
        /// </summary>
        /// <param name="index"></param>
        private async void TabIndexChange(int index)
        {
            // Stored before the re-render so the rebuilt tab strip opens on the tab the user
            // picked.
            ActiveTabIndex = index;

            // While Loading is true the render removes the whole tab strip, so it is rebuilt from
            // ActiveTabIndex afterwards. The method is async void, so the EventCallback does not
            // await it, which is why each state change calls StateHasChanged itself.
            Loading = true;
            StateHasChanged();

            // Tab index maps to strategy type as 0 to 0, 1 to 2 and 2 to 1, because the tab order
            // differs from the strategy numbering. Each reload uses the month already selected on
            // that tab.
            switch (index)
            {
                case 0:
                    await LoadChart1Day(date: DashboardInfo1Day.DashboardTime);
                    break;

                case 1:
                    await LoadChart3Day(date: DashboardInfo3Day.DashboardTime);
                    break;

                case 2:
                    await LoadChartWeek(date: DashboardInfoWeek.DashboardTime);
                    break;
            }

            Loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Handle previous Month button
        /// </summary>
        private async void PrevMonth(DashboardInfo dbi, int strategyType)
        {
            Loading = true;
            StateHasChanged();

            var year = dbi.DashboardTime.Year;
            // Steps back one month and wraps January: month 1 becomes 0, which becomes 12 of the
            // previous year.
            var month = dbi.DashboardTime.Month - 1;

            if (month == 0)
            {
                year -= 1;
                month = 12;
            }

            // Always moves to the first day of the month, whatever day was held before.
            dbi.DashboardTime = new DateTime(year, month, 1);
            dbi.MonthName = CultureInfo.DateTimeFormat.GetMonthName(month: dbi.DashboardTime.Month);

            // Recomputes the neighbour labels and NextEnabled, which is true after any backward
            // step out of the current month.
            SetMonths(dbi);

            // Here the argument is a strategy type, not a tab index, so 2 loads three days and 1
            // loads the week.
            switch (strategyType)
            {
                case 1:
                    await LoadChartWeek(date: dbi.DashboardTime);
                    break;

                case 2:
                    await LoadChart3Day(date: dbi.DashboardTime);
                    break;

                case 0:
                    await LoadChart1Day(date: dbi.DashboardTime);
                    break;
            }

            Loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Handle next Month button
        /// </summary>
        private async void NextMonth(DashboardInfo dbi, int strategyType)
        {
            Loading = true;
            StateHasChanged();

            var year = dbi.DashboardTime.Year;
            // Steps forward one month and wraps December: month 13 becomes 1 of the next year.
            var month = dbi.DashboardTime.Month + 1;

            if (month > 12)
            {
                year += 1;
                month = 1;
            }

            dbi.DashboardTime = new DateTime(year, month, 1);

            // A first-of-month date later than now can only be a month after the current one, so
            // it is pulled back to the first of the current month.
            if (dbi.DashboardTime > DateTime.Now)
            {
                dbi.DashboardTime = new DateTime(year: DateTime.Now.Year, month: DateTime.Now.Month, day: 1);
            }

            dbi.MonthName = CultureInfo.DateTimeFormat.GetMonthName(month: dbi.DashboardTime.Month);

            // In the current month this sets NextEnabled to false, which disables both forward
            // buttons.
            SetMonths(dbi: dbi);

            switch (strategyType)
            {
                case 1:
                    await LoadChartWeek(date: dbi.DashboardTime);
                    break;

                case 2:
                    await LoadChart3Day(date: dbi.DashboardTime);
                    break;

                case 0:
                    await LoadChart1Day(date: dbi.DashboardTime);
                    break;
            }

            Loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Set month name
        /// </summary>
        /// <param name="dbi"></param>
        private void SetMonths(DashboardInfo dbi)
        {
            // Neighbour names wrap the year: month 12 gives January as next, and month 1 gives
            // December as previous.
            var month = dbi.DashboardTime.Month;

            if ((month + 1) > 12)
            {
                dbi.NextMonthName = CultureInfo.DateTimeFormat.GetMonthName(month: 1);
            }
            else
            {
                dbi.NextMonthName = CultureInfo.DateTimeFormat.GetMonthName(month: month + 1);
            }

            if ((month - 1) == 0)
            {
                dbi.PrevMonthName = CultureInfo.DateTimeFormat.GetMonthName(month: 12);
            }
            else
            {
                dbi.PrevMonthName = CultureInfo.DateTimeFormat.GetMonthName(month: month - 1);
            }

            // Compares year and month only, so any day inside the current month counts as the
            // latest month that can be shown.
            if ((dbi.DashboardTime.Date.Year == DateTime.Now.Date.Year) && (dbi.DashboardTime.Date.Month == DateTime.Now.Date.Month))
            {
                dbi.NextEnabled = false;
            }
            else
            {
                dbi.NextEnabled = true;
            }
        }

        #region Rendering

        /// <summary>
        /// Page layout
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed constants per call site so the renderer can match
            // elements between renders. Numbers inside each lambda fragment belong to that
            // fragment's own builder.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "Bxt")));
            builder.CloseComponent();

            builder.AddMarkupContent(3, "<div class=\"container\"><h1 class=\"display-4 fw-bold ad-grad ad-grad-mb ad-display d-inline-block py-3\">Dashboard</h1></div>");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "container");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "row mb-3");
            builder.AddMarkupContent(8, "<div class=\"col-sm-6 col-lg-3\"><div class=\"card\"><img class=\"img-fluid rounded\" src=\"img/avatar.jpg\" alt=\"avatar\"></div></div>");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "col-sm-6 col-lg-9");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "card h-100");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "card-body");
            builder.OpenElement(15, "p");
            builder.AddAttribute(16, "class", "h4");
            builder.AddMarkupContent(17, "Ciao ");
            builder.OpenElement(18, "strong");
            builder.AddContent(19, ApplicationManager.Username);
            builder.CloseElement();
            builder.AddMarkupContent(20, ",<br>how are you today? <br><br>");
            builder.AddMarkupContent(21, "<span class=\"h5\">Welcome to your dashboard. <br>Here you can find some highlight and statistics for you.<br>What are you up to today?</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The tab strip and its charts exist only when nothing is loading, so every reload
            // recreates them, along with their component references.
            if (!Loading)
            {
                builder.OpenComponent<TelerikTabStrip>(22);
                // Keeps tabs already visited in the DOM while the strip exists. The strip itself
                // is rebuilt after each load.
                builder.AddAttribute(23, "PersistTabContent", true);
                builder.AddAttribute(24, "ActiveTabIndex", ActiveTabIndex);
                // Wired to TabIndexChange, which stores the new index and loads data for that tab.
                builder.AddAttribute(25, "ActiveTabIndexChanged", EventCallback.Factory.Create<int>(this, TabIndexChange));
                builder.AddAttribute(26, "ChildContent", (RenderFragment)(tabsBuilder =>
                {
                    tabsBuilder.OpenComponent<TabStripTab>(27);
                    tabsBuilder.AddAttribute(28, "Title", "One Day");
                    // Each tab passes its own DashboardInfo, data, series, strategy type, chart
                    // container name and a setter that stores the chart reference.
                    tabsBuilder.AddAttribute(29, "ChildContent", (RenderFragment)(tabBuilder =>
                        RenderDashboardTab(tabBuilder, DashboardInfo1Day, DashboardHighchartsData1Day, Data1Day, 0, "Chart1Day", chart => Chart1Day = chart)));
                    tabsBuilder.CloseComponent();

                    tabsBuilder.OpenComponent<TabStripTab>(30);
                    tabsBuilder.AddAttribute(31, "Title", "Three Days");
                    tabsBuilder.AddAttribute(32, "ChildContent", (RenderFragment)(tabBuilder =>
                        RenderDashboardTab(tabBuilder, DashboardInfo3Day, DashboardHighchartsData3Day, Data3Day, 2, "Chart3Day", chart => Chart3Day = chart)));
                    tabsBuilder.CloseComponent();

                    tabsBuilder.OpenComponent<TabStripTab>(33);
                    tabsBuilder.AddAttribute(34, "Title", "Weekly");
                    tabsBuilder.AddAttribute(35, "ChildContent", (RenderFragment)(tabBuilder =>
                        RenderDashboardTab(tabBuilder, DashboardInfoWeek, DashboardHighchartsDataWeek, DataWeek, 1, "ChartWeek", chart => ChartWeek = chart)));
                    tabsBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "row justify-content-center");
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "col-auto ad-loading-margin");
                builder.OpenComponent<LoadingIndicator>(40);
                builder.AddAttribute(41, "LoadingText", "Loading your dashboard...");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Tab content: month navigation, statistics and chart
        /// </summary>
        private void RenderDashboardTab(RenderTreeBuilder builder, DashboardInfo dbi, DashboardHighchartsDto highchartsData, List<SeriesElement> series, int strategyType, string containerName, Action<ColumnComponent> captureChart)
        {
            // The sequence restarts at 0 because this runs inside a tab's own RenderFragment
            // builder, separate from the page builder.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex justify-content-between");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class");
            builder.OpenComponent<TelerikButton>(4);
            builder.AddAttribute(5, "Class", "me-1");
            // The arrow and the month-name button do the same thing. The lambda captures this
            // tab's DashboardInfo, so PrevMonth changes the object the tab renders from.
            builder.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PrevMonth(dbi, strategyType)));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(8, "<i class=\"bi bi-arrow-left-circle\"></i>")));
            builder.CloseComponent();
            builder.OpenComponent<TelerikButton>(9);
            builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PrevMonth(dbi, strategyType)));
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(12, dbi.PrevMonthName)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "h5");
            builder.AddContent(15, dbi.MonthName);
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class");
            builder.OpenComponent<TelerikButton>(18);
            builder.AddAttribute(19, "Class", "me-1");
            builder.AddAttribute(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NextMonth(dbi, strategyType)));
            // Both forward buttons follow NextEnabled, which SetMonths sets to false in the
            // current month.
            builder.AddAttribute(21, "Enabled", dbi.NextEnabled);
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(content => content.AddContent(23, dbi.NextMonthName)));
            builder.CloseComponent();
            builder.OpenComponent<TelerikButton>(24);
            builder.AddAttribute(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NextMonth(dbi, strategyType)));
            builder.AddAttribute(26, "Enabled", dbi.NextEnabled);
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(28, "<i class=\"bi bi-arrow-right-circle\"></i>")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "row my-4");
            // Format "p2" multiplies by 100 and shows two decimals, so 0.0345 becomes 3.45 with a
            // percent sign. It uses the thread's current culture, not the CultureInfo property.
            RenderStatCard(builder, 31, "display-2 fw-bold ad-grad ad-grad-mr", highchartsData.AverageReturnPerTrade30Days.ToString("p2"), "average return per trade");
            RenderStatCard(builder, 32, "display-2 fw-bold", highchartsData.NumTradeLast30Days.ToString(), "number of trades");
            RenderStatCard(builder, 33, "display-2 fw-bold ad-grad ad-grad-gb", highchartsData.TotalReturn30Days.ToString("p2"), "total return");
            builder.CloseElement();

            builder.AddMarkupContent(34, "<h1 class=\"display-4 fw-bold ad-grad ad-grad-mb ad-display d-inline-block py-3\">Breakdown</h1>");

            builder.OpenComponent<ColumnComponent>(35);
            builder.AddAttribute(36, "Title", dbi.MonthName);
            builder.AddAttribute(37, "YAxisLabel", "PL %");
            builder.AddAttribute(38, "XTickInterval", 2);
            builder.AddAttribute(39, "PlotBackgroundColor", "transparent");
            // Attributes are matched to ColumnComponent parameters by name string, so these names
            // must equal that component's parameter names exactly.
            builder.AddAttribute(40, "ToolitpHeaderFormat", TooltipHeaderFormat);
            builder.AddAttribute(41, "ToolitpPointFormat", TooltipPointFormat);
            builder.AddAttribute(42, "ToolitpFooterFormat", TooltipFooterFormat);
            builder.AddAttribute(43, "Height", 400);
            builder.AddAttribute(44, "ContainerName", containerName);
            // The DTO's DayList gives the x-axis categories; each series supplies one value per
            // category.
            builder.AddAttribute(45, "Categories", highchartsData.DayList);
            builder.AddAttribute(46, "Series", series);
            // Passes the rendered ColumnComponent instance to the caller's setter, which stores it
            // in Chart1Day, Chart3Day or ChartWeek.
            builder.AddComponentReferenceCapture(47, value => captureChart((ColumnComponent)value));
            builder.CloseComponent();
        }

        /// <summary>
        /// Statistic card with value and label
        /// </summary>
        private static void RenderStatCard(RenderTreeBuilder builder, int sequence, string valueClass, string value, string label)
        {
            // The region gives the inner sequence numbers 0 to 11 their own scope, so the three
            // cards can share them while the caller passes 31, 32 and 33 as the outer sequence.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-lg-4 pb-3 pb-lg-0");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card border-0 rounded-3 text-center h-100 p-5");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-body");
            builder.OpenElement(6, "p");
            builder.AddAttribute(7, "class", valueClass);
            builder.AddContent(8, value);
            builder.CloseElement();
            builder.OpenElement(9, "p");
            builder.AddAttribute(10, "class", "h4");
            builder.AddContent(11, label);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        #endregion
    }
}
