/*
 * Renders the dashboard page against a route whose answer is built from each request, so the
 * page's text shows which strategy type and month it asked for. One test checks the greeting, the
 * opening tab and a tab switch. The other walks the month buttons back across a year boundary and
 * then forward to the current month.
 */
using Index = BlazorClient.Client.Pages.Index;
using Bunit;
using SharedLibrary.Dto;
using Xunit;

namespace BlazorClient.Tests;

public class DashboardTests
{
    private static ClientTestContext Dashboard()
    {
        var context = new ClientTestContext();
        // DayList echoes the month digits of the day query (characters 4 and 5 of yyyyMMdd), and
        // NumTradeLast30Days is 2 plus the requested strategy type, so type 2 gives 4.
        context.Server.Routes["GET /api/dashboard/highcharts"] = request => new DashboardHighchartsDto
        {
            PlTable = { ["SPX"] = new() { 1.0, -0.5 } },
            SymbolList = { "SPX" },
            DayList = { "04/" + ServerAnswers.Query(request, "day")[4..6], "10/" + ServerAnswers.Query(request, "day")[4..6] },
            AverageReturnPerTrade30Days = 0.0123,
            NumTradeLast30Days = 2 + int.Parse(ServerAnswers.Query(request, "strategyType")),
            TotalReturn30Days = 0.0246
        };
        return context;
    }

    /// <summary>
    /// Day query of the latest highcharts request, which is the month last asked for.
    /// </summary>
    private static string LastDay(ClientTestContext context) =>
        ServerAnswers.Query(context.Server.Requests.Last(r => r.Request.RequestUri!.AbsolutePath.EndsWith("highcharts")).Request, "day");

    [Fact]
    public async Task Dashboard_greets_the_user_and_loads_the_chart_of_the_selected_tab()
    {
        using var context = Dashboard();
        var cut = context.Render<Index>();

        // 1.23% is AverageReturnPerTrade30Days 0.0123 shown as a percentage, and its appearance
        // marks the first load as done.
        cut.WaitForAssertion(() => Assert.Contains("1.23%", cut.Markup));
        Assert.Contains("Ciao <strong>mario</strong>", cut.Markup);
        // 4 = 2 + 2, so the page first loads strategy type 2.
        Assert.Equal("4", cut.FindAll(".display-2")[1].TextContent);
        Assert.Equal("2", ServerAnswers.Query(context.Server.Requests[^1].Request, "strategyType"));
        cut.WaitForAssertion(() =>
        {
            Assert.Contains(context.JSInterop.Invocations, i => i.Identifier == "listCookies");
            Assert.Contains(context.JSInterop.Invocations, i => i.Identifier == "highchartsInterop.renderChart" && i.Arguments[0]!.Equals("container_Chart3Day"));
        });

        await cut.InvokeAsync(() => cut.FindAll("li.k-item")[0].Click());

        // The first tab asks for type 0, so the count drops to 2 + 0 = 2.
        cut.WaitForAssertion(() => Assert.Equal("2", cut.FindAll(".display-2")[1].TextContent));
        Assert.Equal("0", ServerAnswers.Query(context.Server.Requests[^1].Request, "strategyType"));
        Assert.Contains("k-active", cut.FindAll("li.k-item")[0].ClassName);
    }

    [Fact]
    public async Task Month_buttons_cross_the_year_and_stop_at_the_current_month()
    {
        using var context = Dashboard();
        var cut = context.Render<Index>();
        cut.WaitForAssertion(() => Assert.Contains("1.23%", cut.Markup));
        var now = DateTime.Now;
        // Button 3 steps forward a month and starts disabled because the page opens on the current
        // month.
        Assert.True(cut.FindAll(".k-tabstrip-content button")[3].HasAttribute("disabled"));

        // Stepping back once for each month of this year lands on December of last year; in March,
        // for example: February, January, December.
        for (var i = 0; i < now.Month; i++)
        {
            var requests = context.Server.Requests.Count;
            await cut.InvokeAsync(() => cut.FindAll(".k-tabstrip-content button")[0].Click());
            // A step counts as done once a new request has gone out and a single tab content shows
            // again.
            cut.WaitForAssertion(() => Assert.True(context.Server.Requests.Count > requests && cut.FindAll(".k-tabstrip-content").Count == 1));
        }

        Assert.Equal($"{now.Year - 1}1201", LastDay(context));
        Assert.Equal("December", cut.Find(".k-tabstrip-content .h5").TextContent);
        // Buttons 1 and 2 name the neighbouring months across the year boundary.
        Assert.Equal(new[] { "November", "January" }, cut.FindAll(".k-tabstrip-content button").Skip(1).Take(2).Select(b => b.TextContent));

        for (var i = 0; i < now.Month; i++)
        {
            var requests = context.Server.Requests.Count;
            await cut.InvokeAsync(() => cut.FindAll(".k-tabstrip-content button")[3].Click());
            cut.WaitForAssertion(() => Assert.True(context.Server.Requests.Count > requests && cut.FindAll(".k-tabstrip-content").Count == 1));
        }

        Assert.Equal($"{now:yyyyMM}01", LastDay(context));
        // Back at the current month, both forward buttons, 2 and 3, are disabled.
        Assert.True(cut.FindAll(".k-tabstrip-content button")[2].HasAttribute("disabled"));
        Assert.True(cut.FindAll(".k-tabstrip-content button")[3].HasAttribute("disabled"));
    }
}
