/*
 * Checks pages of the Blazor client rendered with bUnit, in a test context whose server answers
 * the routes each test gives it and records the requests it receives. Each test renders a page
 * and, where the page loads data, waits for that load to finish. It then checks the markup, the
 * page title or where navigation ended.
 */
using BlazorClient.Client;
using BlazorClient.Client.Pages;
using BlazorClient.Client.Services;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.DependencyInjection;
using SharedLibrary.Dto;
using Xunit;

namespace BlazorClient.Tests;

public class AccountPageTests
{
    [Fact]
    public void User_profile_and_logout_set_their_titles()
    {
        using var context = new ClientTestContext();
        var titles = context.Services.GetRequiredService<PageTitleService>();

        Assert.Contains("User Profile: coming soon", context.Render<UserProfile>().Markup);
        Assert.Equal("User Profile", titles.PageTitle);
        // Logout is rendered after the profile page, so the empty title checked next shows that
        // Logout clears the title the profile page set.
        Assert.Contains("<h1>Logout</h1>", context.Render<Logout>().Markup);
        Assert.Equal(string.Empty, titles.PageTitle);
    }

    [Fact]
    public void Open_trades_lists_the_users_valid_trades()
    {
        using var context = new ClientTestContext();
        context.Server.Answer("GET /api/trade/open", new List<TradeDto>
        {
            new() { Symbol = "SPX", Day = "20261201", StrategyName = "Swing", BrokerName = "Capital", Volume = 0.5, CTV = 3012.4, Currency = "USD", Leverage = 20 }
        });

        var cut = context.Render<OpenTrades>();

        // The rows appear only after the request completes, so the check is retried until the
        // single answered trade shows as one row.
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("tbody tr")));
        Assert.Equal("?user=mario", context.Server.Requests.Single().Request.RequestUri!.Query);
        // Volume 0.5 shows with five decimals as 0.50000, and CTV 3012.4 shows with a thousands
        // separator and two decimals as 3,012.40.
        Assert.Equal(new[] { "SPX", "20261201", "Swing", "Capital", "0.50000", "3,012.40", "USD", "20" }, cut.FindAll("tbody td").Select(td => td.TextContent));
    }

    [Fact]
    public void Trade_recap_shows_a_card_per_trade()
    {
        using var context = new ClientTestContext();
        context.Server.Answer("GET /api/trade/recap/mario", new List<TradeRecapDto>
        {
            new() { Symbol = "SPX", StrategyName = "Swing", Volume = 0.5, CTV = 3012.4, Currency = "USD", CurrencySymbol = "$", Leverage = 20 },
            new() { Symbol = "AAPL", StrategyName = "Momentum", Volume = 10, CTV = 1950.3, Currency = "EUR", CurrencySymbol = "€", Leverage = 5 }
        });

        var cut = context.Render<TradeRecap>();

        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".card").Count));
        Assert.Equal(new[] { "SPX - Swing", "AAPL - Momentum" }, cut.FindAll(".card-header p").Select(p => p.TextContent));
        // The amount is followed by the trade's currency symbol, so CTV 1950.3 with € gives
        // 1,950.30 €.
        Assert.Contains("1,950.30 €", cut.Markup);
    }

    [Fact]
    public void A_protected_page_sends_a_signed_out_user_to_sign_in_and_refuses_a_user_without_role()
    {
        using var context = new ClientTestContext(signedIn: false);
        // The authenticator view is stubbed, so reaching the login route does not start a real
        // sign-in.
        context.ComponentFactories.AddStub<RemoteAuthenticatorView>();
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo("/settings");

        var app = context.Render<App>();

        app.WaitForAssertion(() => Assert.Equal("http://localhost/authentication/login", navigation.Uri));

        using var guest = new ClientTestContext(signedIn: false);
        // This user is signed in under the name guest with no roles, so /settings shows the
        // not-authorized message instead of redirecting to sign-in.
        guest.Auth.SetAuthorized("guest");
        guest.Services.GetRequiredService<NavigationManager>().NavigateTo("/settings");

        var refused = guest.Render<App>();
        refused.WaitForAssertion(() => Assert.Contains("You are not authorized to access this page.", refused.Markup));
    }
}
