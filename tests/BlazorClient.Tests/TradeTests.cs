/*
 * Drives the trade form and its confirmation page through bunit. TradeServer fills the server with
 * a strategy, a latest close of 5000, dealing rules from 0.1 to 50 in steps of 0.1, two broker
 * accounts and a leverage of 20 on indices. The tests check the recap the form computes from
 * these, the size and terms validation, the order sent on submit, and how the recap follows a
 * change of broker, size and account. The created order's id becomes part of the confirmation
 * address.
 */
using System.Text.Json;
using BlazorClient.Client.Pages;
using Trade = BlazorClient.Client.Pages.Trade;
using Bunit;
using Data.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using SharedLibrary.Dto;
using Xunit;

namespace BlazorClient.Tests;

public class TradeTests
{
    private static ClientTestContext TradeServer()
    {
        var context = new ClientTestContext();
        var server = context.Server;
        server.Answer("GET /api/currency", new List<Currency> { new() { CurrencyCode = "USD", CurrencySymbol = "$" }, new() { CurrencyCode = "EUR", CurrencySymbol = "€" } });
        server.Answer("GET /api/strategy/get-single-strategy", new StrategyDto { Symbol = "SPX", StrategyName = "Swing", ValudUntil = new DateTime(2027, 6, 30) });
        server.Answer("GET /api/tradingmodelparameters/get-last-parameters", new TradingModelParameters { StopLoss = 0.02 });
        server.Answer("GET /api/external/finmod/quote", null);
        server.Answer("GET /api/market/latest/SPX", new MarketDto { Close = 5000 });
        server.Answer("GET /api/user/settings/brokers", new List<BrokerUserSettings> { new() { BrokerName = "Capital", BrokerUsername = "m", BrokerPassword = "p", BrokerApiKey = "k" } });
        // No account is preferred, so the first one is taken.
        server.Answer("GET /api/external/capital/accounts", new AllAccounts { Accounts = { new() { AccountId = "ACC-EUR", AccountName = "Euro", Currency = "EUR" }, new() { AccountId = "ACC-USD", AccountName = "Dollar", Currency = "USD" } } });
        server.Answer("PUT /api/external/capital/session", new { });
        server.Answer("GET /api/external/capital/markets", new CapitalMarketDetails { DealingRules = { MinDealSize = { Value = 0.1 }, MaxDealSize = { Value = 50 }, MinSizeIncrement = { Value = 0.1 } } });
        server.Answer("GET /api/symbol", new Symbol { Title = "SPX", Market = "INDICES" });
        server.Answer("GET /api/external/capital/preferences", new Preferences { Leverages = { ["INDICES"] = new LeverageSetting { Current = 20 } } });
        // The created trade's id; the form navigates to trade/confirm/42 after submitting.
        server.Answer("POST /api/external/capital/create-trade", 42);
        return context;
    }

    /// <summary>
    /// Reads the cell of the recap row whose header text equals the given name.
    /// </summary>
    private static string Recap(IRenderedComponent<Trade> cut, string row) =>
        cut.FindAll("tr").First(r => r.QuerySelector("th")?.TextContent == row).QuerySelector("td")!.TextContent;

    /// <summary>
    /// Texts of all the validation messages shown, in page order.
    /// </summary>
    private static string[] Messages(IRenderedComponent<Trade> cut) => cut.FindAll(".validation-message").Select(m => m.TextContent).ToArray();

    [Fact]
    public async Task Trade_form_checks_the_size_and_terms_and_sends_the_order()
    {
        using var context = TradeServer();
        // The address the trading brief opens.
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("trade?Symbol=SPX&Date=20261201&Strategytype=2");
        var cut = context.Render<Trade>();
        cut.WaitForAssertion(() => Assert.Contains("you chose to trade", cut.Markup));

        // Size starts at MinDealSize 0.1, so the countervalue is 0.1 × 5000 = 500 and the margin
        // is 500 / 20 leverage = 25, in the EUR account's symbol.
        Assert.Equal("0.10000", Recap(cut, "Size"));
        Assert.Equal("500.00 €", Recap(cut, "Countervalue"));
        Assert.Equal("25.00 €", Recap(cut, "Margin required"));
        // The only PUT is the broker session, opened on the first account.
        Assert.Contains("ACC-EUR", context.Server.Requests.Single(r => r.Request.Method == HttpMethod.Put).Request.RequestUri!.Query);

        // The plus button adds MinSizeIncrement 0.1, giving 0.2 × 5000 = 1,000.
        await cut.InvokeAsync(() => cut.Find("button:has(.bi-plus-square)").Click());
        Assert.Equal("0.20000", Recap(cut, "Size"));
        Assert.Equal("1,000.00 €", Recap(cut, "Countervalue"));
        Assert.Equal(new[] { "You must accept the terms and conditions." }, Messages(cut));

        Task Size(string value) => cut.InvokeAsync(() => cut.Find("input.k-numerictextbox").Change(value));
        await Size("0.05");
        Assert.Equal(new[] { "Minimum size is 0.1" }, Messages(cut));
        await Size("0");
        // Zero breaks both the broker minimum and the positive-size rule, and both messages show.
        Assert.Equal(new[] { "Minimum size is 0.1", "The size must be greater than zero." }, Messages(cut));
        await Size("60");
        Assert.Equal(new[] { "Maximum size is 50" }, Messages(cut));
        await Size("0.25");
        // 0.25 lies within the limits but is not a whole number of 0.1 steps.
        Assert.Equal(new[] { "Size must be a multiple of 0.1" }, Messages(cut));
        await Size("0.3");
        Assert.Equal(new[] { "You must accept the terms and conditions." }, Messages(cut));
        // With a valid size, submit stays disabled until the terms box is ticked.
        Assert.True(cut.Find("button[type=submit]").HasAttribute("disabled"));

        await cut.InvokeAsync(() => cut.Find("input[type=checkbox]").Change(true));
        Assert.Empty(Messages(cut));
        Assert.False(cut.Find("button[type=submit]").HasAttribute("disabled"));
        await cut.InvokeAsync(() => cut.Find("form").Submit());

        // The confirmation address carries the created id 42 and the symbol of the account's
        // currency.
        cut.WaitForAssertion(() => Assert.Equal("http://localhost/trade/confirm/42?symbol=€", context.Services.GetRequiredService<NavigationManager>().Uri));
        var order = JsonSerializer.Deserialize<TradeDto>(context.Server.BodyOf("POST /api/external/capital/create-trade")!, JsonSerializerOptions.Web)!;
        // CTV is 0.3 × 5000 = 1500, and leverage 20 comes from the INDICES preference for the
        // symbol's market.
        Assert.Equal((0.3, 1500d, "EUR", "ACC-EUR", 20, "mario", "Swing"), (order.Volume, order.CTV, order.Currency, order.BrokerAccountId, order.Leverage, order.User, order.StrategyName));
        // The last request sent carries the Capital broker credentials in its query.
        Assert.Contains("user=m&password=p&apikey=k", context.Server.Requests.Last().Request.RequestUri!.Query);
    }

    [Fact]
    public async Task Trade_form_follows_the_broker_the_risk_base_the_size_limit_and_the_account_leverage()
    {
        using var context = TradeServer();
        // The session's account decides the leverage: 20 on the euro account, 10 on the dollar one.
        context.Server.Routes["GET /api/external/capital/preferences"] = _ => new Preferences { Leverages = { ["INDICES"] = new LeverageSetting { Current =
            ServerAnswers.Query(context.Server.Requests.Last(r => r.Request.Method == HttpMethod.Put).Request, "accountId") == "ACC-USD" ? 10 : 20 } } };
        // A broker other than Capital comes first; it loads no account until Capital is chosen.
        context.Server.Answer("GET /api/user/settings/brokers", new List<BrokerUserSettings> { new() { BrokerName = "Other" }, new() { BrokerName = "Capital", BrokerUsername = "m", BrokerPassword = "p", BrokerApiKey = "k" } });
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("trade?Symbol=SPX&Date=20261201&Strategytype=2");
        var cut = context.Render<Trade>();
        cut.WaitForAssertion(() => Assert.Contains("you chose to trade", cut.Markup));
        // The broker select is found as the one offering an Other option.
        await cut.InvokeAsync(() => cut.FindAll("select").Single(s => s.QuerySelector("option[value=Other]") is not null).Change("Capital"));

        // The risk list starts on Base, StopLoss 0.02 × 100, and the recap follows it.
        cut.WaitForAssertion(() => Assert.Equal("10.00 €", Recap(cut, "Max drawdown")));
        // The Max drawdown of 10.00 € is the 500.00 € countervalue times this 2%.
        Assert.Equal("2.0 %", Recap(cut, "Trailing stop loss"));

        await cut.InvokeAsync(() => cut.Find("input.k-numerictextbox").Change("50"));
        // Size 50 is already the maximum, so plus leaves it at 50; the margin is 50 × 5000 / 20 =
        // 12,500.
        await cut.InvokeAsync(() => cut.Find("button:has(.bi-plus-square)").Click());
        Assert.Equal("50.00000", Recap(cut, "Size"));
        Assert.Equal("12,500.00 €", Recap(cut, "Margin required"));

        await cut.InvokeAsync(() => cut.FindAll("select").Single(s => s.QuerySelector("option[value=ACC-USD]") is not null).Change("ACC-USD"));
        // On ACC-USD the leverage falls to 10 and the currency becomes dollars: 250,000 / 10 =
        // 25,000 $.
        cut.WaitForAssertion(() => Assert.Equal("25,000.00 $", Recap(cut, "Margin required")));
        Assert.Equal("10", Recap(cut, "Leverage"));
    }

    [Fact]
    public async Task Confirmation_shows_the_sent_trade_with_its_margin()
    {
        using var context = new ClientTestContext();
        // The answer echoes the requested id.
        context.Server.Routes["GET /api/trade/get-by-id"] = request => new Data.Entities.Trade
        {
            Id = int.Parse(ServerAnswers.Query(request, "id")), Symbol = "SPX", StrategyName = "Swing", Volume = 2, CTV = 10000, Leverage = 5, Currency = "USD", StopLossTrailing = 1.8, MaxDrawdown = 90
        };

        context.Services.GetRequiredService<NavigationManager>().NavigateTo("trade/confirm/7?symbol=$");
        // TradeId 7 is passed as a component parameter and must reach the id query of the fetch.
        var cut = context.Render<TradeConfirmation>(p => p.Add(t => t.TradeId, 7));

        cut.WaitForAssertion(() => Assert.Contains("Your order has been submitted.", cut.Markup));
        Assert.Contains("?id=7", context.Server.Requests.Single().Request.RequestUri!.Query);
        // The margin is CTV over leverage: 10000 / 5 = 2,000.
        Assert.Contains("2,000.00 $", cut.FindAll("tr").First(r => r.TextContent.Contains("Margin required")).TextContent);
        await cut.InvokeAsync(() => cut.Find("button").Click());
        // The page's button returns to the strategies list.
        Assert.Equal("http://localhost/strategies", context.Services.GetRequiredService<NavigationManager>().Uri);
    }
}
