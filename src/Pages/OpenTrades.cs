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
/// The signed-in user's trades that are still valid.
/// </summary>
[Authorize(Roles = "Admin,BXTUser")]
[Route("/open-trades")]
public class OpenTrades : ComponentBase
{
    [CascadingParameter] private Task<AuthenticationState> AuthenticationStateTask { get; set; } = null!;
    [Inject] private ApplicationManager ApplicationManager { get; set; } = null!;
    [Inject] private IDataService DataService { get; set; } = null!;
    [Inject] private PageTitleService TitleService { get; set; } = null!;

    private List<TradeDto>? trades;

    protected override async Task OnInitializedAsync()
    {
        TitleService.SetPageTitle("Open Trades");
        await ApplicationManager.SetUserAsync(AuthenticationStateTask);
        trades = await DataService.GetOpenTrades(ApplicationManager.Username!);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "BXT - Open Trades")));
        builder.CloseComponent();

        builder.AddMarkupContent(3, "<div class=\"container\"><h1 class=\"display-4 fw-bold ad-grad ad-grad-mb ad-display d-inline-block py-3\"><i class=\"bi bi-briefcase me-3\"></i>Open Trades</h1></div>");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "container");
        if (trades is null)
        {
            builder.OpenComponent<LoadingIndicator>(6);
            builder.AddComponentParameter(7, "LoadingText", "Loading your Open Trades...");
            builder.CloseComponent();
        }
        else if (trades.Count == 0)
        {
            builder.AddMarkupContent(8, "<p class=\"h4\">You have no open trades.</p>");
        }
        else
        {
            builder.OpenElement(9, "table");
            builder.AddAttribute(10, "class", "table table-bordered ad-table-transparent");
            builder.AddMarkupContent(11, "<thead><tr><th>Symbol</th><th>Day</th><th>Strategy</th><th>Broker</th><th>Volume</th><th>CTV</th><th>Currency</th><th>Leverage</th></tr></thead>");
            builder.OpenElement(12, "tbody");
            foreach (var trade in trades)
            {
                builder.OpenElement(13, "tr");
                AddCell(builder, 14, trade.Symbol);
                AddCell(builder, 15, trade.Day);
                AddCell(builder, 16, trade.StrategyName);
                AddCell(builder, 17, trade.BrokerName);
                AddCell(builder, 18, trade.Volume.ToString("n5"));
                AddCell(builder, 19, trade.CTV.ToString("n2"));
                AddCell(builder, 20, trade.Currency);
                AddCell(builder, 21, trade.Leverage.ToString());
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private static void AddCell(RenderTreeBuilder builder, int sequence, string? text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "td");
        builder.AddContent(1, text);
        builder.CloseElement();
        builder.CloseRegion();
    }
}
