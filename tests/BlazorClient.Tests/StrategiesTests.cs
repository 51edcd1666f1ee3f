/*
 * Renders the strategies page with a route that answers by strategy type. It checks the cards and
 * charts of three tabs and the navigation that a card's button triggers.
 */
using BlazorClient.Client.Pages;
using Bunit;
using Data.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using SharedLibrary.Dto;
using Xunit;

namespace BlazorClient.Tests;

public class StrategiesTests
{
    /// <summary>
    /// ValidUntil is a month after whatever day the test runs, and the fixed Date appears as
    /// 20261201 in the trade address.
    /// </summary>
    private static StrategyBriefDto Brief(string symbol, int type) => new()
    {
        Symbol = symbol,
        Type = type,
        Date = new DateTime(2026, 12, 1),
        ValidUntil = DateTime.Today.AddMonths(1),
        StrategyName = "Swing",
        SymbolExtendedTitle = symbol + " Inc.",
        Performances = { new PerformanceDto { Title = "30 days", Strategy = 0.04, Market = 0.015, Delta = 0.025 } }
    };

    [Fact]
    public async Task Brief_lists_a_card_per_strategy_of_each_tab_and_opens_the_trade_form()
    {
        using var context = new ClientTestContext();
        // Type 2 answers two briefs, type 1 one brief, and any other type an empty list.
        context.Server.Routes["GET /api/strategy/get-strategies-wa"] = request => ServerAnswers.Query(request, "strategyType") switch
        {
            "2" => new List<StrategyBriefDto> { Brief("SPX", 2), Brief("AAPL", 2) },
            "1" => new List<StrategyBriefDto> { Brief("SPX", 1) },
            _ => new List<StrategyBriefDto>()
        };
        context.Server.Answer("GET /api/sentiment", new Sentiment { Symbol = "SPX", Positive1d = 12, Negative1d = 4, Positive7d = 10, Negative7d = 30 });

        var cut = context.Render<Strategies>();

        // The page opens on type 2, hence two cards.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".card.p-4").Count));
        Assert.Equal(new[] { "SPX", "AAPL" }, cut.FindAll(".card.p-4 h2").Select(h => h.TextContent));
        // 2.50% is the performance Delta of 0.025.
        Assert.Contains("2.50%", cut.Markup);
        // Three-day cards read the 1-day news: 4 negative against 12 positive gives 0.8.
        cut.WaitForAssertion(() => Assert.Contains(context.JSInterop.Invocations, i => i.Identifier == "highchartsInterop.renderChart"
            && i.Arguments[0]!.Equals("container_Gauge_SPX_2") && ((string)i.Arguments[1]!).Contains("\"data\":[0.8]")));
        // Chart container ids combine the chart kind, the symbol and the strategy type.
        Assert.Contains(context.JSInterop.Invocations, i => i.Identifier == "highchartsInterop.renderChart"
            && i.Arguments[0]!.Equals("container_Bar_SPX_2") && ((string)i.Arguments[1]!).Contains("\"categories\":[\"SPX\"]"));

        // The first tab asks for a type that the route answers with no briefs.
        await cut.InvokeAsync(() => cut.FindAll("li.k-item")[0].Click());
        Assert.Contains("No strategies are available", cut.Markup);
        Assert.Empty(cut.FindAll(".card.p-4"));

        // The third tab loads type 1, whose gauge id ends in _1.
        await cut.InvokeAsync(() => cut.FindAll("li.k-item")[2].Click());
        // Weekly cards read the 7-day news: 30 negative against 10 positive gives 0.2.
        cut.WaitForAssertion(() => Assert.Contains(context.JSInterop.Invocations, i => i.Identifier == "highchartsInterop.renderChart"
            && i.Arguments[0]!.Equals("container_Gauge_SPX_1") && ((string)i.Arguments[1]!).Contains("\"data\":[0.2]")));
        await cut.InvokeAsync(() => cut.Find(".card.p-4 button").Click());

        // The button opens the trade page with the card's symbol, its date as yyyyMMdd and its
        // strategy type.
        Assert.Equal("http://localhost/trade?Symbol=SPX&Date=20261201&Strategytype=1", context.Services.GetRequiredService<NavigationManager>().Uri);
    }
}
