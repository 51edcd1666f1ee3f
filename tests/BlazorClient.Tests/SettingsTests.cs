/*
 * Renders the settings page from a canned symbol list and checks how it formats prices, daily
 * changes and logos. It then ticks a second symbol and reads back the body of the PUT request that
 * saves the choice.
 */
using System.Text.Json;
using BlazorClient.Client.Pages;
using Bunit;
using SharedLibrary.Dto;
using Xunit;

namespace BlazorClient.Tests;

public class SettingsTests
{
    [Fact]
    public async Task Settings_show_prices_and_save_a_ticked_symbol()
    {
        using var context = new ClientTestContext();
        context.Server.Answer("GET /api/user/settings/mario", new SettingsDto
        {
            Symbols =
            {
                new() { Symbol = "SPX", ExtendedName = "S&P 500 Index", Selected = true, LatestPrice = 7272.5, PriceVariationLastDay = 0.0046 },
                new() { Symbol = "AAPL", ExtendedName = "Apple Inc.", LatestPrice = 267, PriceVariationLastDay = -0.0123 }
            }
        });
        context.Server.Answer("PUT /api/user/settings/mario", null);
        var cut = context.Render<Settings>();
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("input[type=checkbox]").Count));

        // Prices and changes are formatted under the en-US culture that ClientTestContext sets, so
        // 0.0046 shows as 0.46%.
        Assert.Contains("$7,272.50", cut.Markup);
        Assert.Contains("0.46%", cut.Markup);
        Assert.Contains("-1.23%", cut.Markup);
        // The logo address is the API base URL plus /img/tickers/{symbol}.svg.
        Assert.Contains("src=\"http://localhost:5080/img/tickers/AAPL.svg\"", cut.Markup);

        await cut.InvokeAsync(() => cut.FindAll("input[type=checkbox]")[1].Change(true));
        cut.WaitForAssertion(() => Assert.NotNull(context.Server.BodyOf("PUT /api/user/settings/mario")));

        // The body is camelCase JSON, hence the web serializer options; SPX stays selected next to
        // the newly ticked AAPL.
        var saved = JsonSerializer.Deserialize<SettingsDto>(context.Server.BodyOf("PUT /api/user/settings/mario")!, JsonSerializerOptions.Web)!;
        Assert.Equal(new[] { "SPX", "AAPL" }, saved.Symbols.Where(s => s.Selected).Select(s => s.Symbol));
    }
}
