/*
 * Shows the confirmation page for a submitted trade. On initialization it loads the trade for the
 * route's TradeId through the data service and maps it into a TradeRecapViewModel. It then renders
 * a heading, the recap component and a button back to the strategies list. The render tree is
 * built by hand, and only the heading appears until loading finishes.
 */
using BlazorClient.Client.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.ComponentModel.DataAnnotations;
using BlazorClient.Client.Components;
using BlazorClient.Client.Validators;
using SharedLibrary.Dto;

namespace BlazorClient.Client.Pages;

public class DropdownItem
{
    public string Label { get; set; }
    public string Value { get; set; }
}
public class TradeRecapViewModel

{
    public TradeRecapViewModel()
    {
    }
    public TradeRecapViewModel(StrategyDto s)
    {
        Symbol = s.Symbol;
        Strategy = s.StrategyName;
    }
    public string Symbol { get; set; }
    public double MarketPrice { get; set; }
    public double Size { get; set; }
    public double MinSize { get; set; }
    public double MaxSize { get; set; }
    public string Strategy { get; set; }
    public double Ctv { get; set; }
    public double MaxDrawdown { get; set; }
    /// <summary>
    /// The trailing stop is a percentage of the market price. For example, a price of 200 with the
    /// default 0.9 gives 200 * 0.9 / 100 = 1.8.
    /// </summary>
    public double StopDistance => MarketPrice * TrailingStopLoss / 100;
    public double MarginRequired { get; set; }
    public double Step { get; set; }
    public string TickerLogoAddress { get; set; } = string.Empty;
    public double TrailingStopLoss { get; set; } = 0.9;

    public string Currency { get; set; } = "USD";
    public int Leverage { get; set; } = 1;
}

public class TradeFormModel
{
    public TradeFormModel()
    {
        // A default of 100 lies inside the 1–100 range, so a fresh form passes that check.
        MarginPercent = 100;
    }
    [Required]
    [GreaterThanZero(ErrorMessage = "The size must be greater than zero.")]
    public double Size { get; set; }
    public string RiskMultiplier { get; set; } = "0.9";
    public string Broker { get; set; } = "bxt_paper";
    public string BrokerAccount { get; set; }
    [Required]
    [Range(1, 100, ErrorMessage = "The margin must be set between 1 and 100.")]
    public double MarginPercent { get; set; }
    /// <summary>
    /// Required alone accepts false. The Range from true to true passes only when the box is
    /// checked.
    /// </summary>
    [Required]
    [Range(typeof(bool), "true", "true", ErrorMessage = "You must accept the terms and conditions.")]
    public bool TermsAndConditionsAccepted { get; set; }
}

[Route("/trade/confirm/{TradeId:int}")]
public class TradeConfirmation : ComponentBase
{
    /// <summary>
    /// Set only after TradeRecap is filled, so rendering never hands the recap component a null
    /// model.
    /// </summary>
    private bool IsInitialized;
    [Inject] public NavigationManager NavigationManager { get; set; }
    [Inject] public IDataService DataService { get; set; }
    [Parameter] public int TradeId { get; set; }
    public TradeRecapViewModel? TradeRecap { get; set; }
    /// <summary>
    /// Read from the "symbol" query string and passed unchanged to the recap component.
    /// </summary>
    [SupplyParameterFromQuery(Name = "symbol")]
    [Parameter]
    public string CurrencySymbol { get; set; } = string.Empty;

    protected override async Task OnInitializedAsync()
    {
        var tradeDto = await DataService.GetTrade(TradeId);
        // Margin is the trade's CTV spread over its leverage. For example, a CTV of 10000 at
        // leverage 5 requires 2000.
        TradeRecap = new TradeRecapViewModel()
        {
            Leverage = tradeDto.Leverage,
            Symbol = tradeDto.Symbol,
            Strategy = tradeDto.StrategyName,
            Size = tradeDto.Volume,
            Currency = tradeDto.Currency,
            Ctv = tradeDto.CTV,
            TrailingStopLoss = tradeDto.StopLossTrailing,
            MaxDrawdown = tradeDto.MaxDrawdown,
            MarginRequired = tradeDto.CTV / tradeDto.Leverage
        };
        IsInitialized = true;
        await base.OnInitializedAsync();
    }

    private void BackToStrategies()
    {
        NavigationManager.NavigateTo("/strategies");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"container\"><h1 class=\"display-4 fw-bold ad-grad ad-grad-mb ad-display d-inline-block py-3\">Trade Confirmation</h1></div>");
        // The first render happens while GetTrade is still awaited, so only the heading is shown.
        // Blazor renders again once OnInitializedAsync completes.
        if (!IsInitialized)
        {
            return;
        }

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "container");
        builder.AddMarkupContent(3, "<p class=\"h2 mb-3\">Your order has been submitted.</p>");

        // Sequence numbers are fixed per source position so that diffing can match frames across
        // renders.
        builder.OpenComponent<TradeRecapComponent>(4);
        builder.AddComponentParameter(5, nameof(TradeRecapComponent.TradeRecap), TradeRecap);
        builder.AddComponentParameter(6, nameof(TradeRecapComponent.CurrencySymbol), CurrencySymbol);
        builder.CloseComponent();

        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "class", "btn k-button k-button-solid k-rounded-md k-button-md k-button-solid-base ms-auto me-3 my-3");
        // Creating the callback with this as receiver makes the component re-render after the
        // click handler runs.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BackToStrategies));
        builder.AddContent(11, "Back to Strategies");
        builder.CloseElement();

        builder.CloseElement();
    }
}
