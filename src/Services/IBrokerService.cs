/*
 * Declares the broker operations the client can call: reading leverage, settings, market details
 * and accounts, creating trades and confirming deals. Most members take the username, password and
 * API key on every call instead of holding a session.
 */
using Data.Entities;
using SharedLibrary.Dto;
using SharedLibrary.Requests;
using System.Net.Http.Json;

namespace BlazorClient.Client.Services
{
    public interface IBrokerService
    {
        public Task<int> GetLeverage(string brokerName, string symbol, string username, string password, string apikey);
        Task<BrokerUserSettings> GetBroker(string brokerName, string username);
        Task<int> CreateTrade(string brokerName, string username,string password, string apikey, TradeDto trade);
        Task<CapitalMarketDetails> GetCapitalMarketDetail(string symbol, string username, string password, string apikey);
        Task<CapitalConfirm> GetCapitalConfirm(string dealReference, string username, string password, string apikey);
        Task<AllAccounts> GetAllAccounts(string username, string password, string apikey);
        /// <summary>
        /// Returns only a Task, so a caller learns of failure only through a faulted task.
        /// </summary>
        Task CapitalSwitchAccount(string username, string password, string apikey, string accuntId);
        Task CapitalManageUserTrades(string user, string password, string apikey, string username);
    }
}
