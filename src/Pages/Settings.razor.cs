/*
 * Settings page for the signed-in user, with its render tree built by hand instead of from Razor
 * markup. OnInitialized sets the title and stores the API base URL. After the first render, the
 * user is resolved, their settings are fetched, and a rerender is forced. Until then
 * BuildRenderTree shows a loading indicator; afterwards it draws a card of symbols with checkboxes
 * next to a fixed brokers card. Each checkbox change updates the shared _settings object and saves
 * all of it.
 */
using System.Linq.Expressions;
using BlazorClient.Client.Services;
using BlazorClient.Client.Shared;
using ClientLibrary.Application;
using ClientLibrary.Configurations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SharedLibrary.Dto;
using Telerik.Blazor.Components;

namespace BlazorClient.Client.Pages;

[Authorize(Roles = "Admin,BXTUser")]
[Route("/settings")]
public class Settings : ComponentBase
{
    /// <summary>
    /// This is handed as a task to ApplicationManager.SetUserAsync, which must run before
    /// ApplicationManager.Username is read.
    /// </summary>
    [CascadingParameter] private Task<AuthenticationState> AuthenticationStateTask { get; set; } = null!;

    /*
     * INJECTED
     */
    [Inject] private IUserService UserService { get; set; } = null!;
    [Inject] public ApplicationManager ApplicationManager {get; set;} = null!;
    [Inject] private PageTitleService TitleService { get; set; } = null!;
    [Inject] private AppConfiguration AppConfiguration { get; set; } = null!;
    
    /*
     *PRIVATE VARIABLES
     */
    private bool _isLoading = true;
    /// <summary>
    /// This stays null until the first-render load finishes. It is read only in the non-loading
    /// branch, so the symbols card never sees it null.
    /// </summary>
    private SettingsDto _settings = null!;
    /// <summary>
    /// The base address is prefixed to each ticker image path. With base "X" and symbol "ABC", the
    /// src becomes "X/img/tickers/ABC.svg".
    /// </summary>
    private string _baseAddress = null!;

    /// <summary>
    /// The brokers card is fixed markup added as one frame, with no bindings, so it never changes
    /// with the settings.
    /// </summary>
    private const string BrokersMarkup =
        "<div class=\"col-lg-6\"><div class=\"card h-100\"><div class=\"card-header\"><h2>Brokers</h2></div>\r\n\r\n                    <div class=\"card-body\"><p class=\"lead text-center\">You connected the Co-Driver with following broker</p>\r\n\r\n                        <div class=\"row justify-content-center mb-5\"><div class=\"col-auto mb-3\"><div class=\"card\"><img class=\"card-img\" src=\"img/broker8.jpg\" height=\"132\" alt=\"...\"></div></div>\r\n\r\n                            <div class=\"col-auto mb-3\"><div class=\"card\"><img class=\"card-img\" src=\"img/broker1.png\" height=\"132\" alt=\"...\"></div></div>\r\n\r\n                            <div class=\"col-auto mb-3\"><div class=\"card\"><img class=\"card-img\" src=\"img/broker7.jpg\" height=\"132\" alt=\"...\"></div></div></div>\r\n\r\n                        <p class=\"lead text-center\">Connect your preferred broker trough API in order send directly your orders</p>\r\n\r\n                        <div class=\"row justify-content-center mb-5\"><div class=\"col-auto mb-3\"><div class=\"card\"><img class=\"card-img\" src=\"img/broker2.png\" height=\"132\" alt=\"...\"></div></div>\r\n\r\n                            <div class=\"col-auto mb-3\"><div class=\"card\"><img class=\"card-img\" src=\"img/broker3.png\" height=\"132\" alt=\"...\"></div></div>\r\n\r\n                            <div class=\"col-auto mb-3\"><div class=\"card\"><img class=\"card-img\" src=\"img/broker4.png\" height=\"132\" alt=\"...\"></div></div>\r\n\r\n                            <div class=\"col-auto mb-3\"><div class=\"card\"><img class=\"card-img\" src=\"img/broker5.png\" height=\"132\" alt=\"...\"></div></div>\r\n\r\n                            <div class=\"col-auto mb-3\"><div class=\"card\"><img class=\"card-img\" src=\"img/broker0.png\" height=\"132\" alt=\"...\"></div></div></div></div></div></div>";

    /*
     * LIFECYCLE METHODS
     */
    protected override void OnInitialized()
    {
        TitleService.SetPageTitle("Settings");
        _baseAddress = AppConfiguration.ApiConfiguration.BaseUrl;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The data is loaded only on the first render, so it is fetched once per component
        // instance and the loading indicator paints before the await.
        if(firstRender)
        {
            await ApplicationManager.SetUserAsync(AuthenticationStateTask);
            _settings = await UserService.GetSettings(ApplicationManager.Username);
            _isLoading = false;
            // OnAfterRenderAsync does not rerender by itself. Without this call, the page would
            // keep showing the loading indicator.
            StateHasChanged();
        }
    }

    /*
     * RENDERING
     */
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed per source position so the diff can match frames across
        // renders. The helper methods use regions to restart their own numbering.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "BXT - Settings")));
        builder.CloseComponent();

        builder.AddMarkupContent(3, "<div class=\"container\"><h1 class=\"display-4 fw-bold ad-grad ad-grad-mb ad-display d-inline-block py-3\">Settings</h1></div>");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "container");

        if (_isLoading)
        {
            builder.OpenComponent<LoadingIndicator>(6);
            builder.AddComponentParameter(7, "LoadingText", "Loading your Settings...");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            RenderSymbolsCard(builder);
            builder.AddMarkupContent(10, BrokersMarkup);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void RenderSymbolsCard(RenderTreeBuilder builder)
    {
        // The region gives this helper its own sequence space, so its 0–8 don't clash with the
        // caller's numbers. The value 20 is the region's sequence in the parent.
        builder.OpenRegion(20);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-lg-6 mb-3 mb-lg-0");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card h-100");
        builder.AddMarkupContent(4, "<div class=\"card-header\"><h2>Titles</h2></div>");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "card-body");
        builder.AddMarkupContent(7, "<p class=\"lead text-center\">Select symbols to Monitor in your portfolio</p>");
        builder.AddMarkupContent(8, "<div class=\"form-check-label d-flex align-items-center fw-bold\"><span class=\"ms-4\">Title</span>\r\n                            <span class=\"ms-auto me-3\">Price</span>\r\n                            Var %\r\n                        </div>");

        // One row is added per symbol, in list order. An empty list leaves only the header row.
        foreach (var symbol in _settings.Symbols)
        {
            RenderSymbol(builder, symbol);
        }

        // These three calls close card-body, card and the column div, in reverse order of opening.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }

    private void RenderSymbol(RenderTreeBuilder builder, SettingsSymbol symbol)
    {
        // Every loop iteration opens a region at the same sequence 30. With no key set, the diff
        // matches symbol rows by position.
        builder.OpenRegion(30);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-check");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "class", "form-check-label d-flex align-items-center");

        builder.OpenComponent<TelerikCheckBox<bool>>(4);
        // Value, ValueChanged and ValueExpression together form a manual two-way binding on
        // symbol.Selected.
        builder.AddComponentParameter(5, "Value", symbol.Selected);
        // The selection is saved through the user service, so a reload and the strategies page see
        // it.
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
        {
            // The lambda captures this iteration's symbol, so it changes the same object held in
            // _settings.Symbols before the whole _settings is saved. The callback has this
            // component as receiver, so the component rerenders after the save completes.
            symbol.Selected = value;
            return UserService.SaveSettings(ApplicationManager.Username, _settings);
        }));
        builder.AddComponentParameter(7, "ValueExpression", (Expression<Func<bool>>)(() => symbol.Selected));
        builder.CloseComponent();

        builder.OpenElement(8, "img");
        builder.AddAttribute(9, "class", "mx-3");
        builder.AddAttribute(10, "src", _baseAddress + "/img/tickers/" + symbol.Symbol + ".svg");
        builder.AddAttribute(11, "height", "30");
        builder.AddAttribute(12, "alt", "...");
        builder.CloseElement();

        builder.OpenElement(13, "span");
        // The name span is hidden on extra-small screens and shown inline from the sm breakpoint
        // up.
        builder.AddAttribute(14, "class", "d-none d-sm-inline");
        builder.OpenElement(15, "b");
        builder.AddContent(16, symbol.Symbol);
        builder.CloseElement();
        builder.AddContent(17, " - ");
        builder.AddContent(18, symbol.ExtendedName);
        builder.CloseElement();

        builder.OpenElement(19, "span");
        builder.AddAttribute(20, "class", "ms-auto me-3");
        // The "c2" format gives culture currency with two decimals; in en-US, 12.5 prints as
        // "$12.50".
        builder.AddContent(21, symbol.LatestPrice.ToString("c2"));
        builder.CloseElement();

        builder.OpenElement(22, "span");
        builder.AddAttribute(23, "class", "text-danger");
        // The "p2" format multiplies by 100; in en-US, 0.0123 prints as "1.23%".
        builder.AddContent(24, symbol.PriceVariationLastDay.ToString("p2"));
        builder.CloseElement();

        // These calls close the label and then the form-check div opened at the top of the row.
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }
}
