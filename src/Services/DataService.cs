/*
 * Wraps the server REST API for the client. Each method builds a relative URL, escaping symbols
 * and user names, sends it through one named HttpClient and deserializes the JSON reply into DTOs
 * or entities. The dashboard and recap calls take the user name from ApplicationManager rather
 * than from a parameter. Several methods throw ArgumentNullException when the body deserializes to
 * null, others pass null on, and the chart call returns an empty object on any failure.
 */
using System.Net.Http.Json;
using Data.Entities;
using ClientLibrary.Application;
using SharedLibrary.Dto;

namespace BlazorClient.Client.Services;

public class DataService : IDataService
{
    private readonly ApplicationManager _appManager;
    private readonly HttpClient _httpClient;

    public DataService(
        IHttpClientFactory httpClientFactory,
        ApplicationManager appManager)
    {
        _appManager = appManager;
        // The client is created once per service instance, and every relative path below is
        // resolved against this named client's base address.
        _httpClient = httpClientFactory.CreateClient("BXT.ServerAPI");
    }

    public async Task<DashboardDto?> GetDashboard(DateTime date, int strategyType)
    {
        // A null user name is sent as an empty string, and the day is formatted as eight digits,
        // year first, with no separators.
        DashboardDto? dash = await _httpClient.GetFromJsonAsync<DashboardDto>($"/api/dashboard?username={Uri.EscapeDataString(_appManager.Username ?? string.Empty)}&day={date:yyyyMMdd}&strategyType={strategyType}")!;
        if (dash is null)
        {
            return null;
        }

        return dash;
    }

    public async Task<List<StrategyBriefDto>> GetStrategies(string username, string date, int strategyType)
    {
        // The date string goes into the query as given, so the caller must supply it already in
        // the format the server expects.
        List<StrategyBriefDto>? strategies = await _httpClient.GetFromJsonAsync<List<StrategyBriefDto>>($"/api/strategy/get-strategies-wa?date={date}&strategyType={strategyType}");
        // A JSON null body comes back as null and becomes ArgumentNullException here; a
        // non-success status code makes GetFromJsonAsync throw before this check is reached.
        if (strategies is null)
            throw new ArgumentNullException();
        return strategies;
    }

    public async Task<List<Data.Entities.Market>> GetMarket(string day, string symbol)
    {
        List<Data.Entities.Market>? market = await _httpClient.GetFromJsonAsync<List<Data.Entities.Market>>("/api/market/get-market?day=" + day + "&symbol=" + Uri.EscapeDataString(symbol));
        if (market is null)
            throw new ArgumentNullException();
        return market;
    }
    
    public async Task<StrategyDto> GetStrategy(string symbol, string date, int strategyType)
    {
        StrategyDto? strategy = await _httpClient.GetFromJsonAsync<StrategyDto>($"/api/strategy/get-single-strategy?symbol={Uri.EscapeDataString(symbol)}&date={date}&strategyType={strategyType}");
        if (strategy is null)
            throw new ArgumentNullException();
        return strategy;
    }

    public async Task<List<TradeDto>> GetOpenTrades(string user)
    {
        // 1. Get all open trades
        List<TradeDto>? trades = await _httpClient.GetFromJsonAsync<List<TradeDto>>("/api/trade/open?user=" + Uri.EscapeDataString(user));

        if (trades is null)
            throw new ArgumentNullException();
        return trades;
    }

    public async Task<List<TradeRecapDto>> GetTradeRecap()
    {
        var user = _appManager.Username;
        // The recap is always for the signed-in user held by ApplicationManager, sent as a path
        // segment rather than a query value.
        List<TradeRecapDto>? trades = await _httpClient.GetFromJsonAsync<List<TradeRecapDto>>("/api/trade/recap/" + user);

        if (trades is null)
            throw new ArgumentNullException();
        return trades;
    }

    public async Task<double> GetLatestQuote(string symbol)
    {
        // The live Price from the quote endpoint is preferred; only a null body sends the call on
        // to the stored market data, whose Close is returned instead.
        FinModQuoteDto? quote = await _httpClient.GetFromJsonAsync<FinModQuoteDto>("/api/external/finmod/quote?symbol=" + Uri.EscapeDataString(symbol));

        // Taking into account BBDD/off market quotes
        if (quote is null)
        {
            var dbquote = await _httpClient.GetFromJsonAsync<MarketDto>("/api/market/latest/" + symbol);
            return dbquote.Close;
        }
        
        return quote.Price;
    }

    public async Task<SentimentDto> GetSentiment(string day, string symbol)
    {
        Sentiment? sentiment = await _httpClient.GetFromJsonAsync<Sentiment>("/api/sentiment?symbol=" + Uri.EscapeDataString(symbol));
        // Copies the server's Sentiment entity into the DTO field by field, the 1-day and 7-day
        // counts and scores alike.
        return new SentimentDto
        {
            Day = sentiment.Day,
            Symbol = sentiment.Symbol,
            Negative1d = sentiment.Negative1d,
            Negative7d = sentiment.Negative7d,
            Positive1d = sentiment.Positive1d,
            Positive7d = sentiment.Positive7d,
            Sentiment1d = sentiment.Sentiment1d,
            Sentiment7d = sentiment.Sentiment7d
        };
    }

    public async Task<List<TradeDto>> GetTrades(string user, string symbol, int strategyType, string fromDate)
    {
        return await _httpClient.GetFromJsonAsync<List<TradeDto>>($"/api/trade/get-trade?user={Uri.EscapeDataString(user)}&symbol={Uri.EscapeDataString(symbol)}&strategyType={strategyType}&fromDate={fromDate}");
    }

    public async Task<List<TradeSimulation>> GetSimTrades(string symbol, int strategyType, string fromDate)
    {
        // The simulation id is fixed to Sim in the query, so only trades of that simulation are
        // requested.
        return await _httpClient.GetFromJsonAsync<List<TradeSimulation>>($"/api/trade/get-sim-trades?symbol={Uri.EscapeDataString(symbol)}&simId=Sim&strategyType={strategyType}&fromDate={fromDate}");
    }

    public async Task<List<Symbol>> GetSymbols()
    {
        return await _httpClient.GetFromJsonAsync<List<Symbol>>("/api/symbol/get-symbol-to-load");
    }

    public async Task<List<MarketDto>> GetMarketData(string symbol, string fromDate, string toDate)
    {
        return await _httpClient.GetFromJsonAsync<List<MarketDto>>($"/api/market/get-data?symbol={Uri.EscapeDataString(symbol)}&from={fromDate}&to={toDate}");
    }
    
    public async Task UpdateTrade(TradeDto trade)
    {
        var response = await _httpClient.PutAsJsonAsync("/api/trade", trade);
        // Turns any non-2xx reply into HttpRequestException, so the caller learns that the server
        // rejected the update.
        response.EnsureSuccessStatusCode();
    }

    public async Task<TradeDto?> GetTrade(int tradeId)
    {
        // The server sends the full Trade entity, and TradeDto.FromTrade converts it into the
        // shape the client works with.
        Trade trade = await _httpClient.GetFromJsonAsync<Trade>($"/api/trade/get-by-id?id={tradeId}");
        return TradeDto.FromTrade(trade);
    }

    public async Task<List<Currency>> GetCurrencies()
    {
        return await _httpClient.GetFromJsonAsync<List<Currency>>("/api/currency");
    }

    public async Task<DashboardHighchartsDto?> GetHighchartData(DateTime date, int strategyType)
    {
        // Any exception, whether from the network, a status code or JSON parsing, yields an empty
        // DashboardHighchartsDto, so a failed request draws empty charts instead of surfacing an
        // error.
        try
        {
        return await _httpClient.GetFromJsonAsync<DashboardHighchartsDto>($"/api/dashboard/highcharts?username={Uri.EscapeDataString(_appManager.Username ?? string.Empty)}&day={date:yyyyMMdd}&strategyType={strategyType}")!;
        }
        catch (Exception ex)
        {
            return new DashboardHighchartsDto();
        }
    }

    public async Task<TradingModelParameters?> GetLastParameters(string symbol)
    {
        return await _httpClient.GetFromJsonAsync<TradingModelParameters>($"/api/tradingmodelparameters/get-last-parameters?symbol=" + Uri.EscapeDataString(symbol));
    }
}
