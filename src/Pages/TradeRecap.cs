using BlazorClient.Client.Components;
using BlazorClient.Client.Services;
using BlazorClient.Client.Shared;
using ClientLibrary.Application;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SharedLibrary.Dto;

namespace BlazorClient.Client.Pages;

/// <summary>
/// The signed-in user's sent trades, one recap card each.
/// </summary>
[Authorize(Roles = "Admin,BXTUser")]
[Route("/trade/recap")]
public class TradeRecap : ComponentBase
{
    [CascadingParameter] private Task<AuthenticationState> AuthenticationStateTask { get; set; } = null!;
    [Inject] private ApplicationManager ApplicationManager { get; set; } = null!;
    [Inject] private IDataService DataService { get; set; } = null!;
    [Inject] private PageTitleService TitleService { get; set; } = null!;

    private List<TradeRecapDto>? trades;

    protected override async Task OnInitializedAsync()
    {
        TitleService.SetPageTitle("Trade Recap");
        await ApplicationManager.SetUserAsync(AuthenticationStateTask);
        trades = await DataService.GetTradeRecap();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "BXT - Trade Recap")));
        builder.CloseComponent();

        builder.AddMarkupContent(3, "<div class=\"container\"><h1 class=\"display-4 fw-bold ad-grad ad-grad-mb ad-display d-inline-block py-3\"><i class=\"bi bi-file-earmark-text me-3\"></i>Trade Recap</h1></div>");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "container");
        if (trades is null)
        {
            builder.OpenComponent<LoadingIndicator>(6);
            builder.AddComponentParameter(7, "LoadingText", "Loading your Trades...");
            builder.CloseComponent();
        }
        else if (trades.Count == 0)
        {
            builder.AddMarkupContent(8, "<p class=\"h4\">You have not sent any trade yet.</p>");
        }
        foreach (var trade in trades ?? new())
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "mb-4");
            builder.OpenComponent<TradeRecapComponent>(11);
            builder.AddComponentParameter(12, nameof(TradeRecapComponent.TradeRecap), new TradeRecapViewModel
            {
                Symbol = trade.Symbol,
                Strategy = trade.StrategyName,
                Size = trade.Volume,
                Ctv = trade.CTV,
                MaxDrawdown = trade.MaxDrawdown,
                MarginRequired = trade.MarginRequired,
                TrailingStopLoss = trade.StopLossTrailing,
                Leverage = trade.Leverage,
                Currency = trade.Currency
            });
            builder.AddComponentParameter(13, nameof(TradeRecapComponent.CurrencySymbol), trade.CurrencySymbol);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
