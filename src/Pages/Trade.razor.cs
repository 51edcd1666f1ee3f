/*
 * Drives a trade-entry page. It loads a strategy for the symbol, date and strategy type taken from
 * the query string, offers risk, broker and broker-account choices, and recomputes a trade recap
 * (value, drawdown, margin) whenever the size, risk or account changes. OnInitializedAsync loads
 * currencies, the strategy, the risk choices, the market price and the user's brokers, then
 * preselects the first broker through GetBrokerInfo, which loads accounts, dealing limits and
 * leverage. BuildRenderTree and its helpers build the markup by hand, and the input callbacks
 * write into tradeForm and tradeRecap. Validate decides whether the Trade button is enabled, and
 * SendTrade posts a TradeDto to the broker service and opens the confirmation page.
 */
using BlazorClient.Client.Components;
using BlazorClient.Client.Services;
using BlazorClient.Client.Shared;
using Data.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ClientLibrary.Configurations;
using ClientLibrary.Application;
using SharedLibrary.Dto;
using System.Globalization;
using System.Linq.Expressions;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.FontIcons;

namespace BlazorClient.Client.Pages
{

    /// <summary>
    /// Only users in one of the listed roles can open the page, and the route attribute serves it
    /// at /trade.
    /// </summary>
    [Authorize(Roles = "Admin,BXTUser")]
    [Route("/trade")]
    public class Trade : ComponentBase, IDisposable
    {
        /// <summary>
        /// Passed to ApplicationManager.SetUserAsync at start-up, which must run before Username is
        /// read for the broker list.
        /// </summary>
        [CascadingParameter]
        private Task<AuthenticationState>? AuthenticationStateTask { get; set; }

        /// <summary>
        /// Read from the query string. It is empty when absent, and it is shown in the heading and
        /// order card.
        /// </summary>
        [SupplyParameterFromQuery(Name = "symbol")]
        [Parameter]
        public string Symbol { get; set; } = string.Empty;

        /// <summary>
        /// Also sent unchanged as the Day of the TradeDto, besides selecting the strategy.
        /// </summary>
        [SupplyParameterFromQuery(Name = "date")]
        [Parameter]
        public string Date { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to 0 when the query has no strategyType. It is sent in the TradeDto as well.
        /// </summary>
        [SupplyParameterFromQuery(Name = "strategyType")]
        [Parameter]
        public int StrategyType { get; set; }

        [Inject] public NavigationManager NavigationManager { get; set; } = null!;
        [Inject] public IDataService DataService { get; set; } = null!;
        [Inject] public IUserService UserService { get; set; } = null!;
        [Inject] public IBrokerService BrokerService { get; set; } = null!;
        [Inject] public AppConfiguration AppConfiguration { get; set; } = null!;
        [Inject] public ApplicationManager ApplicationManager { get; set; } = null!;

        /// <summary>
        /// Holds every derived figure shown by TradeRecapComponent (size limits, step, value,
        /// drawdown, margin, leverage, currency). It is created from the loaded strategy, so no
        /// handler may run before OnInitializedAsync has set it.
        /// </summary>
        private TradeRecapViewModel tradeRecap = null!;

        private readonly TradeFormModel tradeForm = new();
        /// <summary>
        /// Wraps tradeForm and is created once in OnInitializedAsync. The EditForm and its
        /// validators work against this context.
        /// </summary>
        private EditContext editContext = null!;
        /// <summary>
        /// Assigned by the component reference capture in BuildTradeForm, so it exists only after
        /// the form has rendered. Validate reaches it only through UI events fired from that form.
        /// </summary>
        private CustomValidation customValidation = null!;
        private bool isLoading = true;
        private BrokerUserSettings? selectedBrokerUserSettings;
        /// <summary>
        /// Keyed by BrokerName. GetBrokerInfo looks the selected broker up here.
        /// </summary>
        private Dictionary<string, BrokerUserSettings> brokerTable = null!;
        /// <summary>
        /// Keyed by AccountId and refilled each time the accounts are loaded in GetBrokerInfo.
        /// Account selection looks up by the dropdown value, which is that AccountId.
        /// </summary>
        private Dictionary<string, Account> brokerAccountTable = new();
        /// <summary>
        /// Keyed by CurrencyCode and filled once at start-up. It turns an account's currency code
        /// into the symbol shown next to prices.
        /// </summary>
        private Dictionary<string, Currency> currencyTable = new();
        private StrategyDto strategy = null!;
        /// <summary>
        /// Drives the Enabled state of the Trade button. It starts false, so the button stays
        /// disabled until Validate succeeds.
        /// </summary>
        private bool enableTrade = false;
        private string currencySymbol = string.Empty;
        private List<DropdownItem> riskRewardDropdownData = null!;
        private readonly List<DropdownItem> brokerDropdownData = new();
        private readonly List<DropdownItem> brokerAccountsDropdownData = new();
        /// <summary>
        /// A fixed culture used both to format the risk values and to parse them back. This keeps
        /// the decimal separator consistent whatever the browser culture is.
        /// </summary>
        private CultureInfo culture = new CultureInfo("en-US");
        /// <summary>
        /// Survives a change of broker. It is replaced only when accounts are reloaded or the user
        /// picks another account.
        /// </summary>
        private Account? selectedBrokerAccount;

        protected override async Task OnInitializedAsync()
        {
            // Subscribed here and removed in Dispose. Without the removal, the manager would keep
            // calling StateHasChanged on a disposed page.
            ApplicationManager.OnUserChange += OnUserChange;
            await ApplicationManager.SetUserAsync(AuthenticationStateTask);
            editContext = new(tradeForm);

            // The currency table must be filled before GetBrokerInfo runs further down, because
            // that method reads symbols from it. Dictionary.Add throws if two currencies share a
            // code.
            var currencies = await DataService.GetCurrencies();
            foreach (var currency in currencies)
            {
                currencyTable.Add(currency.CurrencyCode, currency);
            }
            strategy = await DataService.GetStrategy(Symbol, Date, StrategyType);
            // The recap must exist before BuildRiskRewardCombo, which writes its TrailingStopLoss.
            tradeRecap = new(strategy);
            await BuildRiskRewardCombo(strategy.Symbol);

            var baseUrl = AppConfiguration.ApiConfiguration.BaseUrl;
            // For a symbol ABC the logo path ends in /img/tickers/ABC.svg under the configured API
            // base URL.
            tradeRecap.TickerLogoAddress = baseUrl + "/img/tickers/" + tradeRecap.Symbol + ".svg";
            // The market price has to be set before GetBrokerInfo, which multiplies it by the size
            // to get the value.
            tradeRecap.MarketPrice = await DataService.GetLatestQuote(strategy.Symbol);
            var brokerInfo = await UserService.GetAllBrokers(ApplicationManager.Username!);
            brokerDropdownData.Clear();
            brokerTable = new();

            foreach (BrokerUserSettings brokerUserSettings in brokerInfo)
            {
                brokerDropdownData.Add(new DropdownItem { Label = brokerUserSettings.BrokerName, Value = brokerUserSettings.BrokerName });
                // The indexer keeps only the last entry for a repeated broker name, while the
                // dropdown still lists every entry.
                brokerTable[brokerUserSettings.BrokerName] = brokerUserSettings;
            }
            // The first broker is preselected and loaded. With no brokers, there are no accounts,
            // dealing limits or leverage, and the recap keeps the strategy's values.
            if (brokerDropdownData.Count > 0)
            {
                tradeForm.Broker = brokerDropdownData[0].Value;
                await GetBrokerInfo(tradeForm.Broker);
            }


            // Switching off isLoading makes BuildRenderTree render the form in place of the
            // loading indicator.
            isLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Builds seven risk choices around a base of StopLoss times 100, stepping by a tenth of
        /// the base. For example, StopLoss 0.02 gives a base of 2.0 and a delta of 0.2, so the
        /// values are 1.4, 1.6, 1.8, 2.0, 2.2, 2.4 and 2.6. The base is preselected.
        /// </summary>
        private async Task BuildRiskRewardCombo(string symbol)
        {
            var lastTradingModelParameters = await DataService.GetLastParameters(symbol);
            double maxRisk = lastTradingModelParameters.StopLoss * 100;
            double delta = lastTradingModelParameters.StopLoss * 10;

            riskRewardDropdownData = new(7)
            {
                new DropdownItem { Label = "Base - 30%", Value = (maxRisk - (delta * 3)).ToString("n1", culture) },
                new DropdownItem { Label = "Base - 20%", Value = (maxRisk - (delta * 2)).ToString("n1", culture) },
                new DropdownItem { Label = "Base - 10%", Value = (maxRisk - delta).ToString("n1", culture) },
                new DropdownItem { Label = "Base", Value = maxRisk.ToString("n1", culture) },
                new DropdownItem { Label = "Base + 10%", Value = (maxRisk + delta).ToString("n1", culture)},
                new DropdownItem { Label = "Base + 20%", Value = (maxRisk + (delta * 2)).ToString("n1", culture) },
                new DropdownItem { Label = "Base + 30%", Value = (maxRisk + (delta * 3)).ToString("n1", culture) }
            };
            // The preselected value must match the "Base" item's formatted string exactly, or the
            // dropdown shows no selection.
            tradeForm.RiskMultiplier = maxRisk.ToString("n1", culture);
            // Parsing the formatted text rounds the stop to one decimal: a base of 2.345 is shown
            // as "2.3" and stored as 2.3.
            tradeRecap.TrailingStopLoss = double.Parse(tradeForm.RiskMultiplier, culture);
        }

        private void BackToStrategies()
        {
            NavigationManager.NavigateTo("/strategies");
        }

        /// <summary>
        /// Called by the size box and by ChangeSize. It keeps tradeForm and tradeRecap in step. For
        /// example, size 10 at price 1.5 gives a value of 15; with a stop of 2.0 the drawdown is
        /// 0.3, and with leverage 5 the margin is 3. Validate then updates the errors and the Trade
        /// button.
        /// </summary>
        private void SizeChanged(double value)
        {
            tradeRecap.Size = value;
            tradeForm.Size = value;
            tradeRecap.Ctv = tradeRecap.Size * tradeRecap.MarketPrice;
            tradeRecap.MaxDrawdown = tradeRecap.Ctv * tradeRecap.TrailingStopLoss / 100;
            tradeRecap.MarginRequired = tradeRecap.Ctv / tradeRecap.Leverage;
            Validate();
        }

        /// <summary>
        /// Size errors are checked first and returned on their own. The terms-and-conditions
        /// message only appears once the size is valid. Either failure clears enableTrade, and
        /// success sets it. Each call first clears the messages left by the previous one.
        /// </summary>
        private bool Validate()
        {
            customValidation.ClearErrors();
            Dictionary<string, List<string>> errors = new();

            // The minimum and maximum come from the broker's dealing rules. They stay at the
            // recap's initial values for a broker that does not load them.
            if (tradeRecap.Size < tradeRecap.MinSize)
            {
                errors.Add("Size", new() { $"Minimum size is {tradeRecap.MinSize}" });
            }
            if (tradeRecap.Size > tradeRecap.MaxSize)
            {
                errors.Add("Size", new() { $"Maximum size is {tradeRecap.MaxSize}" });
            }
            // The remainder is taken in decimal arithmetic, so a step below 1 is checked exactly:
            // with Size 2.5 and Step 1 the remainder is 0.5, which fails. A minimum or maximum
            // message already shown for Size is kept.
            if (tradeRecap.Step > 0 && (decimal)tradeRecap.Size % (decimal)tradeRecap.Step != 0)
            {
                errors.TryAdd("Size", new() { $"Size must be a multiple of {tradeRecap.Step}" });
            }
            if (errors.Count != 0)
            {
                customValidation.DisplayErrors(errors);
                enableTrade = false;
                StateHasChanged();
                return false;
            }
            // This reads the stored checkbox state, so it depends on the checkbox's ValueChanged
            // having already written the new value.
            if (tradeForm.TermsAndConditionsAccepted == false)
            {
                errors.Add("TermsAndConditionsAccepted", new() { "You must accept the terms and conditions." });
                customValidation.DisplayErrors(errors);
                enableTrade = false;
                StateHasChanged();
                return false;
            }
            enableTrade = true;
            StateHasChanged();
            return true;
        }

        /// <summary>
        /// Reached through the EditForm's OnValidSubmit, so the data-annotation rules have passed.
        /// The custom checks are run again here before anything is sent.
        /// </summary>
        private async Task SendTrade()
        {
            if (Validate() == false)
                return;
            // The button is disabled before the broker call is awaited. When the handler yields,
            // the re-render shows Trade disabled while the order is being created.
            enableTrade = false;

            // Every amount is taken from tradeRecap, and the broker and account come from the
            // form. The send time is recorded in UTC.
            TradeDto tradeDto = new()
            {
                Symbol = tradeRecap.Symbol,
                Volume = tradeRecap.Size,
                Day = Date,
                StrategyType = StrategyType,
                User = ApplicationManager.Username,
                CTV = tradeRecap.Ctv,
                StrategyName = strategy.StrategyName,
                MaxDrawdown = tradeRecap.StopDistance,
                DateTimeSent = DateTime.Now.ToUniversalTime(),
                BrokerName = tradeForm.Broker,
                ValidUntil = strategy.ValudUntil,
                Leverage = tradeRecap.Leverage,
                BrokerAccountId = tradeForm.BrokerAccount,
                Currency = tradeRecap.Currency,
                StopLossTrailing = tradeRecap.TrailingStopLoss,
                MarginRequired = tradeRecap.MarginRequired
            };

            // The broker's credentials come from the settings chosen in GetBrokerInfo. The
            // returned id builds the confirmation URL.
            int tradeUid = await BrokerService.CreateTrade(selectedBrokerUserSettings.BrokerName,
            selectedBrokerUserSettings.BrokerUsername,
            selectedBrokerUserSettings.BrokerPassword, 
            selectedBrokerUserSettings.BrokerApiKey,    
            tradeDto);
            // Passes the currency symbol, not the code, to the confirmation page in the query
            // string.
            NavigationManager.NavigateTo($"/trade/confirm/{tradeUid}?symbol={currencySymbol}");
        }

        /// <summary>
        /// The selection is the chosen item's Value string. A value that fails to parse or cast is
        /// ignored, which leaves the previous stop and drawdown in place.
        /// </summary>
        private void OnRiskRewardSelected(object selection)
        {
            try
            {
                tradeRecap.TrailingStopLoss = double.Parse((string)selection, culture);
                // For example, a value of 15 and a stop of 2.4 give a drawdown of 0.36.
                tradeRecap.MaxDrawdown = tradeRecap.Ctv * tradeRecap.TrailingStopLoss / 100;
                StateHasChanged();                
            }
            catch 
            {
            }

        }

        /// <summary>
        /// Does nothing when the same settings object is chosen again, since the check compares
        /// references. Only the broker named by the literal below has its accounts and dealing
        /// rules loaded. Every other broker only refreshes leverage, margin and currency.
        /// </summary>
        private async Task GetBrokerInfo(string brokerName)
        {

            BrokerUserSettings broker = brokerTable[brokerName];            
            var selectedBrokerAccountIndex = 0;            
            if (broker != selectedBrokerUserSettings)
            {
                selectedBrokerUserSettings = broker;
                if (selectedBrokerUserSettings.BrokerName.Equals("Capital"))
                {
                    // The accounts are reloaded from scratch, replacing the dropdown items and the
                    // lookup table together.
                    var capitalAccountsInformation = await BrokerService.GetAllAccounts(selectedBrokerUserSettings.BrokerUsername,
                        selectedBrokerUserSettings.BrokerPassword, 
                        selectedBrokerUserSettings.BrokerApiKey);                    

                    brokerAccountsDropdownData.Clear();
                    brokerAccountTable.Clear();
                    int index = 0;
                    foreach (Account account in capitalAccountsInformation.Accounts)
                    {
                        brokerAccountsDropdownData.Add(new DropdownItem { Label = account.AccountName, Value = account.AccountId });

                        // The account marked Preferred is preselected. If several are marked, the
                        // last one wins. If none is marked, index 0 is selected below.
                        if (account.Preferred)
                        {
                            selectedBrokerAccountIndex = index;
                            selectedBrokerAccount = account;
                        }
                        // Dictionary.Add throws if the broker returns two accounts with the same
                        // AccountId.
                        brokerAccountTable.Add(account.AccountId, account);
                        index++;
                    }

                    // This holds whenever at least one account came back. With none, the form
                    // keeps its previous account value and no switch is made.
                    if (brokerAccountsDropdownData.Count > selectedBrokerAccountIndex)
                    {
                        tradeForm.BrokerAccount = brokerAccountsDropdownData[selectedBrokerAccountIndex].Value;
                        // The account is looked up again by the dropdown value. When no account is
                        // marked Preferred, selectedBrokerAccount then matches item 0 rather than
                        // an account from an earlier broker.
                        selectedBrokerAccount = brokerAccountTable[tradeForm.BrokerAccount];
                        // The broker session is switched to the preselected account before market
                        // details and leverage are requested.
                        await BrokerService.CapitalSwitchAccount(selectedBrokerUserSettings.BrokerUsername, 
                            selectedBrokerUserSettings.BrokerPassword, 
                            selectedBrokerUserSettings.BrokerApiKey,                                                
                            tradeForm.BrokerAccount);

                    }
                    var capitalMarketDetail = await BrokerService.GetCapitalMarketDetail(tradeRecap.Symbol,
                        selectedBrokerUserSettings.BrokerUsername,
                        selectedBrokerUserSettings.BrokerPassword, 
                        selectedBrokerUserSettings.BrokerApiKey);
                    // The size resets to the minimum deal size. Each dealing-rule value must be
                    // present, because reading Value of an empty nullable throws.
                    tradeRecap.Size = capitalMarketDetail.DealingRules.MinDealSize.Value;
                    tradeRecap.MinSize = capitalMarketDetail.DealingRules.MinDealSize.Value; 
                    tradeRecap.MaxSize = capitalMarketDetail.DealingRules.MaxDealSize.Value;
                    tradeForm.Size = tradeRecap.Size;
                    tradeRecap.Step = capitalMarketDetail.DealingRules.MinSizeIncrement.Value;                  
                    // Recomputes value and drawdown for the new minimum size, as SizeChanged does,
                    // but without running Validate.
                    tradeRecap.Ctv = tradeRecap.Size * tradeRecap.MarketPrice;
                    tradeRecap.MaxDrawdown = tradeRecap.Ctv * tradeRecap.TrailingStopLoss / 100;
                }

                tradeRecap.Leverage = await BrokerService.GetLeverage(
                    selectedBrokerUserSettings.BrokerName,
                    tradeRecap.Symbol,
                    selectedBrokerUserSettings.BrokerUsername,
                    selectedBrokerUserSettings.BrokerPassword, 
                    selectedBrokerUserSettings.BrokerApiKey);
                // For example, leverage 20 gives a margin of a twentieth of the value and a margin
                // percent of 5.
                tradeRecap.MarginRequired = tradeRecap.Ctv / tradeRecap.Leverage;
                tradeForm.MarginPercent = 100d / tradeRecap.Leverage;
                
                // Takes the account currency and looks up its symbol. The lookup table is filled
                // from GetCurrencies at start-up, so the code must be present there. A broker
                // chosen before any account was loaded leaves the currency unset.
                if (selectedBrokerAccount is not null)
                {
                    tradeRecap.Currency = selectedBrokerAccount.Currency;
                    currencySymbol = currencyTable[tradeRecap.Currency].CurrencySymbol;
                }
                StateHasChanged();
            }
        }

        /// <summary>
        /// Fired by the checkbox's OnChange. The new value is read from tradeForm in Validate, not
        /// from the argument.
        /// </summary>
        private void ConfirmChange(object value)
        {
            Validate();
        }

        /// <summary>
        /// The selection is the broker name, because the broker items use BrokerName as Value. The
        /// page re-renders through GetBrokerInfo's own StateHasChanged.
        /// </summary>
        private async void OnBrokerSelected(object selection)
        {

            string brokerName = (string)selection;
            await GetBrokerInfo(brokerName);
            

        }

        /// <summary>
        /// The selection is an AccountId from the account dropdown. Currency and symbol update
        /// first, before the broker calls are awaited.
        /// </summary>
        private async void OnBrokerAccountSelected(object selection)
        {
            string brokerAccountId = (string)selection;
            selectedBrokerAccount = brokerAccountTable[brokerAccountId];
            tradeRecap.Currency = selectedBrokerAccount.Currency;
            currencySymbol = currencyTable[tradeRecap.Currency].CurrencySymbol;
            // Switches the broker session to the chosen account, then refreshes leverage for it.
            await BrokerService.CapitalSwitchAccount(selectedBrokerUserSettings.BrokerUsername, 
                selectedBrokerUserSettings.BrokerPassword, 
                selectedBrokerUserSettings.BrokerApiKey,                
                brokerAccountTable[brokerAccountId].AccountId);
            tradeRecap.Leverage = await BrokerService.GetLeverage(selectedBrokerUserSettings.BrokerName, tradeRecap.Symbol,
                selectedBrokerUserSettings.BrokerUsername,
                selectedBrokerUserSettings.BrokerPassword,
                selectedBrokerUserSettings.BrokerApiKey);
            // Unlike GetBrokerInfo, this keeps the current size and value and only rescales the
            // margin to the new leverage.
            tradeRecap.MarginRequired = tradeRecap.Ctv / tradeRecap.Leverage;
            tradeForm.MarginPercent = 100d / tradeRecap.Leverage;
            StateHasChanged();

        }

        /// <summary>
        /// Buttons step by Step, guarded by MaxSize and MinSize. A positive sign steps up, any
        /// non-positive sign steps down, and at a limit the size stays. The guards compare the
        /// value before stepping, so one step can pass a limit. Validate then reports it.
        /// </summary>
        private void ChangeSize(int sign)
        {
            if (sign > 0 && tradeRecap.Size < tradeRecap.MaxSize)
            {
                tradeRecap.Size += tradeRecap.Step;
            }
            else if (sign <= 0 && tradeRecap.Size > tradeRecap.MinSize)
            {
                tradeRecap.Size -= tradeRecap.Step;
            }
            // Runs even when neither guard let the size move, so Validate still reports the
            // current state.
            SizeChanged(tradeRecap.Size);
        }

        private void OnUserChange()
        {
            StateHasChanged();
        }

        public void Dispose()
        {
            ApplicationManager.OnUserChange -= OnUserChange;
        }

        /// <summary>
        /// Each call builds the markup from the current fields. While isLoading is set, only the
        /// heading and the loading indicator are emitted.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"container\"><h1 class=\"display-4 fw-bold ad-grad ad-grad-mb ad-display d-inline-block py-3\">Trade</h1></div>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "container");
            if (!isLoading)
            {
                builder.OpenElement(3, "p");
                builder.AddAttribute(4, "class", "h4");
                builder.AddContent(5, ApplicationManager.Username);
                builder.AddContent(6, ", you chose to trade ");
                builder.OpenElement(7, "strong");
                builder.AddContent(8, Symbol);
                builder.CloseElement();
                builder.AddContent(9, ".");
                builder.CloseElement();

                builder.OpenComponent<EditForm>(10);
                // Binding the EditContext lets OnValidSubmit fire only after the validators
                // attached to that context have passed.
                builder.AddComponentParameter(11, "EditContext", editContext);
                builder.AddEventPreventDefaultAttribute(12, "onkeypress", true);
                builder.AddComponentParameter(13, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SendTrade));
                // The form content ignores the supplied context and renders through
                // BuildTradeForm, which reads the page's fields directly.
                builder.AddComponentParameter(14, "ChildContent", (RenderFragment<EditContext>)(context => BuildTradeForm));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<LoadingIndicator>(15);
                builder.AddComponentParameter(16, "LoadingText", "Loading Strategy Data");
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// The CustomValidation component comes first, and its reference is captured into
        /// customValidation. The order card and recap sit side by side above the confirmation card.
        /// </summary>
        private void BuildTradeForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CustomValidation>(0);
            builder.AddComponentReferenceCapture(1, component => customValidation = (CustomValidation)component);
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row mb-4");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-lg-6");
            // The helpers open their own region, so the sequence numbers inside them restart at 0
            // without clashing with this method's numbers.
            BuildOrderCard(builder, 6);
            builder.CloseElement();
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-lg-6");
            builder.OpenComponent<TradeRecapComponent>(9);
            builder.AddComponentParameter(10, "TradeRecap", tradeRecap);
            builder.AddComponentParameter(11, "CurrencySymbol", currencySymbol);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            BuildConfirmationCard(builder, 12);

            // Runs the form model's data-annotation rules (size, margin range, terms).
            builder.OpenComponent<DataAnnotationsValidator>(13);
            builder.CloseComponent();
        }

        private void BuildOrderCard(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-header bg-transparent border-bottom-0");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-auto");
            builder.OpenElement(8, "img");
            builder.AddAttribute(9, "src", tradeRecap.TickerLogoAddress);
            builder.AddAttribute(10, "height", "45");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col-auto");
            builder.OpenElement(13, "h2");
            builder.AddContent(14, Symbol);
            builder.AddContent(15, ": ");
            // Unlike the risk values, the price is formatted with the current culture, to five
            // decimals.
            builder.AddContent(16, tradeRecap.MarketPrice.ToString("n5"));
            builder.AddContent(17, " ");
            builder.AddContent(18, currencySymbol);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "card-body");
            builder.AddMarkupContent(21, "<label class=\"form-label\">Size:</label>");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "row");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "col-9");
            builder.OpenComponent<TelerikNumericTextBox<double>>(26);
            builder.AddComponentParameter(27, "Format", "N5");
            builder.AddComponentParameter(28, "Decimals", 5);
            // Shows tradeForm.Size. SizeChanged writes both the form and the recap, so typing and
            // the step buttons stay in agreement.
            builder.AddComponentParameter(29, "Value", tradeForm.Size);
            builder.AddComponentParameter(30, "ValueExpression", (Expression<Func<double>>)(() => tradeForm.Size));
            builder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<double>(this, SizeChanged));
            builder.AddComponentParameter(32, "Arrows", false);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "col-3");
            // Each button calls ChangeSize, with +1 stepping up and -1 stepping down.
            AddIconButton(builder, 35, "bi bi-plus-square", () => ChangeSize(1));
            AddIconButton(builder, 36, "bi bi-dash-square", () => ChangeSize(-1));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenComponent<ValidationMessage<double>>(37);
            builder.AddComponentParameter(38, "For", (Expression<Func<double>>)(() => tradeForm.Size));
            builder.CloseComponent();

            builder.AddMarkupContent(39, "<label class=\"form-label\">Margin (1 - 100%):</label>");
            // Disabled and read-only for the user. It shows 100 divided by the leverage, rounded
            // to a whole number.
            builder.OpenComponent<TelerikNumericTextBox<double>>(40);
            builder.AddComponentParameter(41, "Format", "N0");
            builder.AddComponentParameter(42, "Arrows", false);
            builder.AddComponentParameter(43, "Enabled", false);
            builder.AddComponentParameter(44, "Value", tradeForm.MarginPercent);
            builder.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<double>(this, value => { tradeForm.MarginPercent = value; }));
            builder.AddComponentParameter(46, "ValueExpression", (Expression<Func<double>>)(() => tradeForm.MarginPercent));
            builder.CloseComponent();

            builder.AddMarkupContent(47, "<label class=\"form-label\">Max Risk:</label>");
            // The chosen string is stored in tradeForm.RiskMultiplier, and OnRiskRewardSelected
            // turns it into the trailing stop.
            AddDropDown(builder, 48, riskRewardDropdownData, OnRiskRewardSelected,
                tradeForm.RiskMultiplier, value => { tradeForm.RiskMultiplier = value; }, () => tradeForm.RiskMultiplier);

            builder.AddMarkupContent(49, "<label class=\"form-label\">Broker:</label>");
            AddDropDown(builder, 50, brokerDropdownData, OnBrokerSelected,
                tradeForm.Broker, value => { tradeForm.Broker = value; }, () => tradeForm.Broker);

            builder.AddMarkupContent(51, "<label class=\"form-label\">Broker Accounts:</label>");
            // Items carry AccountName as text and AccountId as value.
            AddDropDown(builder, 52, brokerAccountsDropdownData, OnBrokerAccountSelected,
                tradeForm.BrokerAccount, value => { tradeForm.BrokerAccount = value; }, () => tradeForm.BrokerAccount);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        private void BuildConfirmationCard(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            builder.AddMarkupContent(2, "<div class=\"card-header bg-transparent border-bottom-0\"><p class=\"h4\">You are now ready to place the order to the broker.</p></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-body");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row align-items-center justify-content-between");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-auto mb-3 mb-md-0");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "form-check");
            builder.OpenComponent<TelerikCheckBox<bool>>(11);
            // Validate runs on every change of the box, which enables or disables the Trade
            // button.
            builder.AddComponentParameter(12, "OnChange", EventCallback.Factory.Create<object>(this, ConfirmChange));
            builder.AddComponentParameter(13, "Class", "form-check-input me-2");
            builder.AddComponentParameter(14, "Value", tradeForm.TermsAndConditionsAccepted);
            builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { tradeForm.TermsAndConditionsAccepted = value; }));
            builder.AddComponentParameter(16, "ValueExpression", (Expression<Func<bool>>)(() => tradeForm.TermsAndConditionsAccepted));
            builder.CloseComponent();
            builder.AddMarkupContent(17, "<label class=\"form-check-label\">I confirm that I have read and agree with the terms and conditions</label>");
            builder.OpenComponent<ValidationMessage<bool>>(18);
            builder.AddComponentParameter(19, "For", (Expression<Func<bool>>)(() => tradeForm.TermsAndConditionsAccepted));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "col-auto");
            builder.OpenComponent<TelerikButton>(22);
            builder.AddComponentParameter(23, "ButtonType", ButtonType.Button);
            builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BackToStrategies));
            builder.AddComponentParameter(25, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Back to Strategies")));
            builder.CloseComponent();
            builder.OpenComponent<TelerikButton>(26);
            // Follows enableTrade, so the button only submits after a successful Validate.
            builder.AddComponentParameter(27, "Enabled", enableTrade);
            builder.AddComponentParameter(28, "ButtonType", ButtonType.Submit);
            builder.AddComponentParameter(29, "Class", "ad-k-button-brand");
            builder.AddComponentParameter(30, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Trade")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps a plain button whose content is an icon element built from the given CSS class. It
        /// is used for the size step buttons.
        /// </summary>
        private void AddIconButton(RenderTreeBuilder builder, int sequence, string iconClass, Action onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikButton>(0);
            builder.AddComponentParameter(1, "ButtonType", ButtonType.Button);
            builder.AddComponentParameter(2, "Class", "me-1");
            builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, $"<i class=\"{iconClass}\"></i>")));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits a dropdown over DropdownItem, showing Label and binding Value as a string. Each
        /// caller passes the form property's value, a setter and an expression, plus a change
        /// handler that receives the chosen value.
        /// </summary>
        private void AddDropDown(RenderTreeBuilder builder, int sequence, List<DropdownItem> data, Action<object> onChange,
            string value, Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikDropDownList<DropdownItem, string>>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "TextField", "Label");
            builder.AddComponentParameter(3, "ValueField", "Value");
            builder.AddComponentParameter(4, "OnChange", EventCallback.Factory.Create<object>(this, onChange));
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
