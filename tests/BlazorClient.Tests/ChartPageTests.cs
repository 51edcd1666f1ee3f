/*
 * Drives two chart pages through bunit against canned server answers and checks what they hand to
 * the chart script and show. The simulation test loads symbols, runs a simulation and reads back
 * both series sent through highchartsInterop.setSeriesData. The day test checks the summary line,
 * the candles and a tooltip, then disposes the page and renders it again for another user.
 */
using System.Text.Json;
using BlazorClient.Client.Pages;
using Bunit;
using Data.Entities;
using SharedLibrary.Dto;
using Xunit;

namespace BlazorClient.Tests;

public class ChartPageTests
{
    [Fact]
    public async Task Simulation_builds_the_strategy_and_market_series()
    {
        using var context = new ClientTestContext();
        context.Server.Answer("GET /api/symbol/get-symbol-to-load", new List<Symbol> { new() { Title = "SPX", ExtendedTitle = "S&P 500 Index" }, new() { Title = "AAPL", ExtendedTitle = "Apple Inc." } });
        // Two trades close on 20240402, so that day's net is 5 - 2 = 3; no trade closes on
        // 20240403.
        context.Server.Answer("GET /api/trade/get-sim-trades", new List<TradeSimulation>
        {
            new() { CloseDay = "20240402", PL = 5 },
            new() { CloseDay = "20240402", PL = -2 },
            new() { CloseDay = "20240404", PL = 10 }
        });
        context.Server.Answer("GET /api/market/get-data", new List<MarketDto>
        {
            new() { Timestamp = new DateTime(2024, 4, 1), Close = 100 },
            new() { Timestamp = new DateTime(2024, 4, 2), Close = 110 },
            new() { Timestamp = new DateTime(2024, 4, 3), Close = 120 },
            new() { Timestamp = new DateTime(2024, 4, 4), Close = 90 }
        });
        var cut = context.Render<Simulation>();
        cut.WaitForAssertion(() => Assert.Contains("Apple Inc.", cut.Markup));

        await cut.InvokeAsync(() => cut.Find("button:contains('Load Data')").Click());

        // One setSeriesData call is expected for each of the two series, strategy and market.
        cut.WaitForAssertion(() => Assert.Equal(2, context.JSInterop.Invocations.Count(i => i.Identifier == "highchartsInterop.setSeriesData")));
        // SPX, the first symbol answered, is the default choice, and fromDate equals the first
        // market day.
        Assert.Contains("symbol=SPX&simId=Sim&strategyType=2&fromDate=20240401", context.Server.Requests.Single(r => r.Request.RequestUri!.AbsolutePath.EndsWith("get-sim-trades")).Request.RequestUri!.Query);
        // The ampersand of the extended title shows HTML-encoded in the markup.
        Assert.Contains("S&amp;P 500 Index", cut.Markup);
        // Picks the single call whose second argument is the series index, parses its third
        // argument as a JSON array of points and keeps each point's second value.
        double[] Values(int index) => JsonSerializer.Deserialize<double[][]>((string)context.JSInterop.Invocations
            .Single(i => i.Identifier == "highchartsInterop.setSeriesData" && (int)i.Arguments[1]! == index).Arguments[2]!)!.Select(p => p[1]).ToArray();
        // The strategy series starts at the first close and adds each day's trade net: 100, 100 +
        // 3 = 103, 103 with no trades, 103 + 10 = 113.
        Assert.Equal(new double[] { 100, 103, 103, 113 }, Values(0));
        Assert.Equal(new double[] { 100, 110, 120, 90 }, Values(1));
    }

    [Fact]
    public async Task Test_page_heads_the_day_with_open_close_high_and_low_and_lets_go_of_the_user_when_left()
    {
        using var context = new ClientTestContext();
        var start = new DateTime(2023, 4, 5, 9, 30, 0);
        context.Server.Answer("GET /api/market/get-market", new List<Market>
        {
            new() { Timestamp = start, Open = 100, High = 104, Low = 99, Close = 103 },
            new() { Timestamp = start.AddMinutes(5), Open = 103, High = 106, Low = 98, Close = 105 },
            new() { Timestamp = start.AddMinutes(10), Open = 105, High = 106, Low = 101, Close = 102.5 }
        });

        var cut = context.Render<Test>();

        // Open is the first candle's open and Close the last one's close; 102.5 - 100 gives Long
        // (2.5).
        cut.WaitForAssertion(() => Assert.Contains("Open:100 Close:102.5 Long (2.5)", cut.Markup));
        // Two candles reach the high of 106, and the earlier one, at 09:35, is named; D(8) is 106
        // - 98.
        Assert.Contains("High:106 (09:35) Low:98 (09:35) D(8)", cut.Markup);
        Assert.Contains("day=20230405&symbol=SPX", context.Server.Requests.Single().Request.RequestUri!.Query);
        Assert.Equal(3, cut.FindAll(".k-candle").Count);
        Assert.StartsWith("ClientId:mario@localhost", cut.Find("p").TextContent);

        await cut.InvokeAsync(() => cut.FindAll(".k-candle")[1].Click());
        Assert.Contains("High:$106.00", cut.Find(".k-chart-tooltip").TextContent);

        // A page left behind no longer answers a user change: only the new page registers again.
        await context.DisposeComponentsAsync();
        context.Auth.SetAuthorized("luigi");
        var again = context.Render<Test>();
        again.WaitForAssertion(() => Assert.StartsWith("ClientId:luigi@localhost", again.Find("p").TextContent));
        // Two getItem calls in all: one for each rendered page, and none from the disposed one.
        Assert.Equal(2, context.JSInterop.Invocations.Count(i => i.Identifier == "sessionStorage.getItem"));
    }
}
