/*
 * Declares the client's data access for dashboards, strategies, trades, simulations, market data,
 * quotes, sentiment, symbols and currencies. The dashboard calls take a DateTime, while the other
 * date arguments are strings, so callers must format those the way the implementation expects.
 */
using Data.Entities;
using SharedLibrary.Dto;
using System.Net.Http.Json;
using System.Net.Http.Headers;

namespace BlazorClient.Client.Services
{
    public interface IDataService
    {
        Task<DashboardDto> GetDashboard(DateTime date, int strategyType);
        Task<DashboardHighchartsDto> GetHighchartData(DateTime date, int strategyType);
        Task<List<StrategyBriefDto>> GetStrategies(string username, string date, int strategyType);
        Task<List<Market>> GetMarket(string day, string symbol);
        Task<StrategyDto> GetStrategy(string symbol, string date, int strategyType);
        Task<List<TradeDto>> GetTrades(string user, string symbol, int strategyType, string fromDate);
        Task<TradeDto> GetTrade(int tradeId);
        Task<List<TradeSimulation>> GetSimTrades(string symbol, int strategyType, string fromDate);
        Task<List<TradeDto>> GetOpenTrades(string user);   
        Task<List<TradeRecapDto>> GetTradeRecap();
        Task<List<Symbol>> GetSymbols();
        Task<List<MarketDto>> GetMarketData(string symbol, string fromDate, string toDate);
        Task<double> GetLatestQuote(string symbol);
        Task<TradingModelParameters> GetLastParameters(string symbol);
        Task<SentimentDto> GetSentiment(string day, string symbol);
        /// <summary>
        /// This is the only member that writes; every other member returns fetched data.
        /// </summary>
        Task UpdateTrade(TradeDto trade);
        Task<List<Currency>> GetCurrencies();
    }
}
