// Stand-in for the back-end server: hosts the built client and answers every endpoint the
// client's services call, from the data file named by the setting "Data" (default data.json).
// What is posted is kept in memory for the run; derived figures are computed on each request.
using System.Globalization;
using System.Text.Json;
using Data.Entities;
using ServerApi;
using SharedLibrary.Dto;
using SharedLibrary.Requests;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
var dataPath = Path.Combine(builder.Environment.ContentRootPath, builder.Configuration["Data"] ?? "data.json");
var data = JsonSerializer.Deserialize<StandInData>(File.ReadAllText(dataPath))!;
var oidc = new Oidc(data, builder.Configuration["User"]);

var app = builder.Build();
app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
oidc.Map(app);

static DateTime Day(string? value) =>
    DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) ? day : DateTime.Today;

string? CurrencySymbol(string code) => data.Currencies.FirstOrDefault(c => c.CurrencyCode == code)?.CurrencySymbol;

var api = app.MapGroup("/api");

api.MapGet("/dashboard", () => new DashboardDto());

api.MapGet("/dashboard/highcharts", (string username, string day, int strategyType) =>
{
    var month = day[..6];
    var records = data.ClosedTrades.Where(t => t.User == username && t.StrategyType == strategyType && t.Day.StartsWith(month)).ToList();
    var days = records.Select(t => t.Day).Distinct().Order().ToList();
    var symbols = records.Select(t => t.Symbol).Distinct().Order().ToList();
    var total = records.Sum(t => t.PL);
    return new DashboardHighchartsDto
    {
        DayList = days.Select(d => d[6..] + "/" + d[4..6]).ToList(),
        SymbolList = symbols,
        PlTable = symbols.ToDictionary(s => s, s => days.Select(d => Math.Round(records.Where(t => t.Symbol == s && t.Day == d).Sum(t => t.PL) * 100, 2)).ToList()),
        NumTradeLast30Days = records.Count,
        TotalReturn30Days = total,
        AverageReturnPerTrade30Days = records.Count == 0 ? 0 : total / records.Count
    };
});

api.MapGet("/strategy/get-strategies-wa", (HttpRequest req, string date, int strategyType) =>
{
    var user = oidc.UserOf(req);
    if (user is null)
        return Results.Unauthorized();
    var selected = data.Settings.GetValueOrDefault(user.Name) ?? new List<string>();
    return Results.Json(data.Strategies
        .Where(s => s.Type == strategyType && s.ValidOn(Day(date)) && selected.Contains(s.Symbol))
        .Select(s => new StrategyBriefDto
        {
            Symbol = s.Symbol,
            Date = s.Date,
            Type = s.Type,
            ValidUntil = s.ValidUntil,
            StrategyName = s.StrategyName,
            SymbolExtendedTitle = data.Symbols.FirstOrDefault(y => y.Title == s.Symbol)?.ExtendedTitle,
            Performances = s.Performances.Select(p => new PerformanceDto { Title = p.Title, Strategy = p.Strategy, Market = p.Market, Delta = p.Strategy - p.Market }).ToList()
        }).ToList());
});

api.MapGet("/strategy/get-single-strategy", (string symbol, string date, int strategyType) =>
{
    var strategy = data.Strategies.FirstOrDefault(s => s.Symbol == symbol && s.Type == strategyType && s.ValidOn(Day(date)));
    return strategy is null
        ? Results.NotFound()
        : Results.Json(new StrategyDto { Symbol = strategy.Symbol, StrategyName = strategy.StrategyName, ValudUntil = strategy.ValidUntil });
});

api.MapGet("/market/get-market", (string day, string symbol) =>
    data.Intraday.Where(s => s.Symbol == symbol && s.Day == day).SelectMany(s => s.Bars()).ToList());

api.MapGet("/market/get-data", (string symbol, string from, string to) =>
    data.DailyRows(symbol).Where(r => r.Timestamp >= Day(from) && r.Timestamp <= Day(to)).ToList());

api.MapGet("/market/latest/{symbol}", (string symbol) => data.DailyRows(symbol).LastOrDefault());

api.MapGet("/external/finmod/quote", (string symbol) =>
    data.Quotes.TryGetValue(symbol, out var price) ? Results.Json(new FinModQuoteDto { Price = price }) : Results.Text("null", "application/json"));

api.MapGet("/sentiment", (string symbol) => data.Sentiments.Where(s => s.Symbol == symbol).MaxBy(s => s.Day));

api.MapGet("/symbol/get-symbol-to-load", () => data.Symbols);

api.MapGet("/symbol", (string symbol) => data.Symbols.FirstOrDefault(s => s.Title == symbol));

api.MapGet("/currency", () => data.Currencies);

api.MapGet("/tradingmodelparameters/get-last-parameters", (string symbol) =>
    data.TradingModelParameters.Where(p => p.Symbol == symbol).MaxBy(p => p.Day));

api.MapGet("/trade/open", (string user) =>
    data.Trades.Where(t => t.User == user && t.ValidUntil.Date >= DateTime.Today).Select(TradeDto.FromTrade).ToList());

api.MapGet("/trade/recap/{user}", (string user) =>
    data.Trades.Where(t => t.User == user).OrderByDescending(t => t.DateTimeSent).Select(t => new TradeRecapDto
    {
        Symbol = t.Symbol,
        StrategyName = t.StrategyName,
        Volume = t.Volume,
        CTV = t.CTV,
        MaxDrawdown = t.MaxDrawdown,
        MarginRequired = t.MarginRequired,
        StopLossTrailing = t.StopLossTrailing,
        Leverage = t.Leverage,
        Currency = t.Currency,
        CurrencySymbol = CurrencySymbol(t.Currency) ?? t.Currency
    }).ToList());

api.MapGet("/trade/get-trade", (string user, string symbol, int strategyType, string fromDate) =>
    data.Trades.Where(t => t.User == user && t.Symbol == symbol && t.StrategyType == strategyType && Day(t.Day) >= Day(fromDate))
        .Select(TradeDto.FromTrade).ToList());

api.MapGet("/trade/get-sim-trades", (string symbol, string simId, int strategyType, string fromDate) =>
    data.SimTrades.Where(t => t.Symbol == symbol && t.SimId == simId && t.StrategyType == strategyType && Day(t.OpenDay) >= Day(fromDate))
        .OrderBy(t => t.OpenDay).Cast<TradeSimulation>().ToList());

api.MapGet("/trade/get-by-id", (int id) => data.Trades.FirstOrDefault(t => t.Id == id) is { } trade ? Results.Json(trade) : Results.NotFound());

api.MapPut("/trade", (TradeDto dto) =>
{
    var index = data.Trades.FindIndex(t => t.Id == dto.Id);
    if (index < 0)
        return Results.NotFound();
    data.Trades[index] = ToTrade(dto, dto.Id);
    return Results.NoContent();
});

api.MapGet("/user/settings/brokers", (string userName) =>
    data.Brokers.Where(b => b.User == userName).Select(Settings).ToList());

api.MapGet("/user/settings/broker", (string brokerName, string username) =>
    data.Brokers.FirstOrDefault(b => b.User == username && b.BrokerName == brokerName) is { } broker ? Results.Json(Settings(broker)) : Results.NotFound());

api.MapGet("/user/settings/{userId}", (string userId) =>
{
    var selected = data.Settings.GetValueOrDefault(userId) ?? new List<string>();
    return new SettingsDto
    {
        Symbols = data.Symbols.Select(s =>
        {
            var rows = data.DailyRows(s.Title);
            var last = rows.Count > 0 ? rows[^1].Close : 0;
            var previous = rows.Count > 1 ? rows[^2].Close : 0;
            return new SettingsSymbol
            {
                Symbol = s.Title,
                ExtendedName = s.ExtendedTitle,
                Selected = selected.Contains(s.Title),
                LatestPrice = last,
                PriceVariationLastDay = previous == 0 ? 0 : (last - previous) / previous
            };
        }).ToList()
    };
});

api.MapPut("/user/settings/{userId}", (string userId, SettingsDto settings) =>
{
    data.Settings[userId] = settings.Symbols.Where(s => s.Selected).Select(s => s.Symbol).ToList();
    return Results.NoContent();
});

// The broker's calls: each names the broker login, which must be one the data holds.
var capital = api.MapGroup("/external/capital");
StoredBroker? Login(string user, string password, string apikey) =>
    data.Brokers.FirstOrDefault(b => b.BrokerName == "Capital" && b.BrokerUsername == user && b.BrokerPassword == password && b.BrokerApiKey == apikey);

capital.MapGet("/accounts", (string user, string password, string apikey) =>
    Login(user, password, apikey) is { } broker ? Results.Json(new AllAccounts { Accounts = broker.Accounts }) : Results.Unauthorized());

capital.MapPut("/session", (string user, string password, string apikey, string accountId, SwitchAccountRequest request) =>
{
    var broker = Login(user, password, apikey);
    if (broker is null)
        return Results.Unauthorized();
    if (broker.Accounts.All(a => a.AccountId != request.AccountId))
        return Results.NotFound();
    broker.CurrentAccountId = request.AccountId;
    return Results.Json(new { accountId = request.AccountId });
});

capital.MapGet("/markets", (string user, string password, string apikey, string epic) =>
{
    var broker = Login(user, password, apikey);
    if (broker is null)
        return Results.Unauthorized();
    if (!broker.DealingRules.TryGetValue(epic, out var rules))
        return Results.NotFound();
    return Results.Json(new CapitalMarketDetails
    {
        DealingRules = new DealingRules
        {
            MinDealSize = new DealingRule { Value = rules[0] },
            MaxDealSize = new DealingRule { Value = rules[1] },
            MinSizeIncrement = new DealingRule { Value = rules[2] }
        }
    });
});

capital.MapGet("/preferences", (string user, string password, string apikey) =>
    Login(user, password, apikey) is { } broker
        ? Results.Json(new Preferences
        {
            // The leverages of the account the session was last switched to.
            Leverages = broker.Leverages.GetValueOrDefault(broker.CurrentAccountId ?? "", new())
                .ToDictionary(l => l.Key, l => new LeverageSetting { Current = l.Value })
        })
        : Results.Unauthorized());

capital.MapPost("/create-trade", (string user, string password, string apikey, TradeDto dto) =>
{
    if (Login(user, password, apikey) is null)
        return Results.Unauthorized();
    var id = data.Trades.Count == 0 ? 1 : data.Trades.Max(t => t.Id) + 1;
    data.Trades.Add(ToTrade(dto, id));
    return Results.Json(id);
});

capital.MapGet("/confirms", (string user, string password, string apikey, string dealReference) =>
    Login(user, password, apikey) is null
        ? Results.Unauthorized()
        : Results.Json(new
        {
            dealReference,
            dealStatus = data.Trades.Any(t => t.Id.ToString() == dealReference) ? "ACCEPTED" : "REJECTED"
        }));

capital.MapGet("/manage-user-trades", (string user, string password, string apikey, string username) =>
    Login(user, password, apikey) is null
        ? Results.Unauthorized()
        : Results.Json(new { expired = data.Trades.Count(t => t.User == username && t.ValidUntil.Date < DateTime.Today) }));

app.MapGet("/img/tickers/{symbol}.svg", (string symbol) => Results.Text(
    $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100\" height=\"100\"><circle cx=\"50\" cy=\"50\" r=\"48\" fill=\"#2d3446\"/><text x=\"50\" y=\"56\" font-size=\"18\" fill=\"#fff\" text-anchor=\"middle\">{System.Net.WebUtility.HtmlEncode(symbol)}</text></svg>",
    "image/svg+xml"));

app.MapFallbackToFile("index.html");
app.Run();

static BrokerUserSettings Settings(StoredBroker broker) => new()
{
    BrokerName = broker.BrokerName,
    BrokerUsername = broker.BrokerUsername,
    BrokerPassword = broker.BrokerPassword,
    BrokerApiKey = broker.BrokerApiKey
};

static Trade ToTrade(TradeDto dto, int id) => new()
{
    Id = id,
    Symbol = dto.Symbol,
    Volume = dto.Volume,
    Day = dto.Day,
    StrategyType = dto.StrategyType,
    User = dto.User,
    CTV = dto.CTV,
    StrategyName = dto.StrategyName,
    MaxDrawdown = dto.MaxDrawdown,
    DateTimeSent = dto.DateTimeSent,
    BrokerName = dto.BrokerName,
    ValidUntil = dto.ValidUntil,
    Leverage = dto.Leverage,
    BrokerAccountId = dto.BrokerAccountId,
    Currency = dto.Currency,
    StopLossTrailing = dto.StopLossTrailing,
    MarginRequired = dto.MarginRequired
};

