/*
 * Unit checks of small client pieces: the positive-number validation attribute, chart series
 * building, leverage lookup, how the data service handles failed requests, and the application
 * manager's user-change event. Services come from ClientTestContext, whose server answers 404 to
 * any route a test leaves unset.
 */
using BlazorClient.Client.Services;
using BlazorClient.Client.Utils;
using BlazorClient.Client.Validators;
using ClientLibrary.Application;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using SharedLibrary.Dto;
using System.Security.Claims;
using Xunit;

namespace BlazorClient.Tests;

public class RuleTests
{
    [Fact]
    public void GreaterThanZero_accepts_only_positive_numbers_of_the_supported_types()
    {
        var rule = new GreaterThanZeroAttribute();

        Assert.False(rule.IsValid(null));
        Assert.True(rule.IsValid(0.01m));
        Assert.False(rule.IsValid(0m));
        Assert.True(rule.IsValid(3));
        Assert.False(rule.IsValid(-1));
        Assert.True(rule.IsValid(1.5));
        Assert.False(rule.IsValid(0d));
        // A string holding a number is rejected.
        Assert.False(rule.IsValid("5"));
    }

    [Fact]
    public void CreateSerieList_stops_at_the_last_colour()
    {
        // There are two more names than colours, so the extra two are expected to be dropped.
        var names = Enumerable.Range(0, SerieColors.Color.Length + 2).Select(i => $"S{i}").ToList();

        var series = ChartUtils.CreateSerieList(names, "line");

        Assert.Equal(SerieColors.Color.Length, series.Count);
        // Each series takes the colour at its own index.
        Assert.Equal(SerieColors.Color[1], series[1].Color);
        Assert.All(series, s => Assert.Equal("line", s.Type));
    }

    [Fact]
    public void GetLeverage_reads_the_market_kind_and_falls_back_to_one()
    {
        var preferences = new Preferences
        {
            Leverages = { ["SHARES"] = new LeverageSetting { Current = 5 }, ["INDICES"] = new LeverageSetting { Current = 20 } }
        };

        Assert.Equal(20, preferences.GetLeverage("INDICES"));
        Assert.Equal(5, preferences.GetLeverage("SHARES"));
        // A market kind absent from Leverages yields 1.
        Assert.Equal(1, preferences.GetLeverage("CRYPTOCURRENCIES"));
    }

    [Fact]
    public async Task A_failed_request_gives_empty_charts_and_fails_a_trade_update()
    {
        using var context = new ClientTestContext();
        // No route is registered here, so every call this test makes is answered 404.
        var dataService = context.Services.GetRequiredService<IDataService>();

        // The failed chart request still returns a DTO with empty collections rather than
        // throwing.
        var dto = await dataService.GetHighchartData(new DateTime(2024, 3, 5), strategyType: 2);

        Assert.Empty(dto.PlTable.Keys);
        Assert.Empty(dto.SymbolList);
        Assert.Empty(dto.DayList);
        // The date goes out as yyyyMMdd together with the strategy type.
        Assert.Contains(context.Server.Requests, r => r.Request.RequestUri!.Query.Contains("day=20240305&strategyType=2"));
        // A rejected trade update is not taken as saved.
        await Assert.ThrowsAsync<HttpRequestException>(() => dataService.UpdateTrade(new TradeDto()));
    }

    [Fact]
    public async Task SetUserAsync_raises_OnUserChange_only_when_the_user_changes()
    {
        using var context = new ClientTestContext();
        var manager = context.Services.GetRequiredService<ApplicationManager>();
        var changes = 0;
        manager.OnUserChange += () => changes++;
        static Task<AuthenticationState> StateOf(string name) =>
            Task.FromResult(new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, name) }, "test"))));

        await manager.SetUserAsync(StateOf("mario"));
        // A second call with the same name raises nothing, so the count stays at 1.
        await manager.SetUserAsync(StateOf("mario"));
        Assert.Equal(("mario", 1), (manager.Username, changes));

        await manager.SetUserAsync(StateOf("guest"));
        Assert.Equal(("guest", 2), (manager.Username, changes));
        // ClientId comes from the OIDC options configured in ClientTestContext.
        Assert.Equal("bxt-client", manager.OidcOpts.ClientId);
    }
}
