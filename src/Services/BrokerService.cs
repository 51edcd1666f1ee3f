/*
 * Wraps calls to the server API in one HttpClient taken from the factory's named client. Each
 * method builds a relative URL, escapes every query value through Encode, and reads the JSON reply
 * into a shared DTO or entity. Broker-specific calls go to the api/external/capital routes.
 * CreateTrade and GetLeverage act only when the broker name equals "Capital"; otherwise they
 * return a sentinel without any broker call. GetLeverage makes two requests in order: a symbol
 * lookup, then a preferences fetch.
 */
using Microsoft.Extensions.Logging;
using SharedLibrary.Requests;
using Data.Entities;
using SharedLibrary.Dto;
using System.Net.Http.Json;

namespace BlazorClient.Client.Services
{
    
    public class BrokerService : IBrokerService
    {
        /// <summary>
        /// Created once in the constructor and reused by every method, so relative paths resolve
        /// against the named client's base address.
        /// </summary>
        readonly HttpClient _httpClient;

        public BrokerService(IHttpClientFactory httpClientFactory)
        {
            _httpClient = httpClientFactory.CreateClient("ALBEZA.ServerAPI");
        }

        public async Task<int> CreateTrade(string brokerName, string username, string password, string apikey, TradeDto trade)
        {
            // The comparison is ordinal and case-sensitive, so "capital" falls through to the -1
            // branch.
            if (brokerName == "Capital")
            {
                var response = await _httpClient.PostAsJsonAsync($"api/external/capital/create-trade?user={Encode(username)}&password={Encode(password)}&apikey={Encode(apikey)}", trade); 
                    // Throws HttpRequestException on a non-success status before any attempt to
                    // read the body, so -1 is never a server failure.
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadFromJsonAsync<int>();
            }
            else
            {
                return -1;
            }
        }

        public async Task<BrokerUserSettings> GetBroker(string brokerName, string username)
        {
           // GetFromJsonAsync throws on a non-success status rather than returning null.
           return await _httpClient.GetFromJsonAsync<BrokerUserSettings>($"api/user/settings/broker?brokerName={Encode(brokerName)}&username={Encode(username)}");   
        }

        public async Task<int> GetLeverage(string brokerName, string symbol, string username, string password, string apikey)
        {
            // The lookup runs before the broker check, so even an unsupported broker costs one
            // request, and its failure still throws.
            var sym = await _httpClient.GetFromJsonAsync<Symbol>("/api/symbol?symbol="+Encode(symbol));

            if (brokerName == "Capital")
            {
                var preferences = await _httpClient.GetFromJsonAsync<Preferences>($"api/external/capital/preferences?user={Encode(username)}&password={Encode(password)}&apikey={Encode(apikey)}");
                // Leverage is picked from the account preferences by the looked-up symbol's Market
                // value.
                return preferences.GetLeverage(sym.Market);               
            }
            else
            {
                // 0 marks an unsupported broker here, unlike CreateTrade's -1.
                return 0;
            }
        }

        public async Task<CapitalMarketDetails> GetCapitalMarketDetail(string symbol, string username, string password, string apikey)
        {
            return await _httpClient.GetFromJsonAsync<CapitalMarketDetails>($"api/external/capital/markets?user={Encode(username)}&password={Encode(password)}&apikey={Encode(apikey)}&epic={Encode(symbol)}");           
        }

        public async Task<CapitalConfirm> GetCapitalConfirm(string dealReference, string username, string password, string apikey)
        {
            return await _httpClient.GetFromJsonAsync<CapitalConfirm>($"api/external/capital/confirms?user={Encode(username)}&password={Encode(password)}&apikey={Encode(apikey)}&dealReference={Encode(dealReference)}");
        }

        public async Task<AllAccounts> GetAllAccounts(string username, string password, string apikey)
        {
            return await _httpClient.GetFromJsonAsync<AllAccounts>($"api/external/capital/accounts?user={Encode(username)}&password={Encode(password)}&apikey={Encode(apikey)}");
        }

        public async Task CapitalSwitchAccount(string username, string password, string apikey, string accuntId)
        {
            // The account id travels both in the query string and in the JSON body.
            var response = await _httpClient.PutAsJsonAsync($"api/external/capital/session?user={Encode(username)}&password={Encode(password)}&apikey={Encode(apikey)}&accountId={Encode(accuntId)}", new SwitchAccountRequest() { AccountId = accuntId});
           
        }

        public async Task CapitalManageUserTrades(string user, string password, string apikey, string username)
        {
            // user is the credential login, while username is passed as a separate query value.
            var response = await _httpClient.GetAsync($"api/external/capital/manage-user-trades?user={Encode(user)}&password={Encode(password)}&apikey={Encode(apikey)}&username={Encode(username)}");
        }

        /// <summary>
        /// Null becomes an empty string, so a missing value yields "key=" instead of throwing.
        /// EscapeDataString percent-encodes characters such as &amp; and =, so "a&amp;b" becomes
        /// "a%26b" and cannot split the query.
        /// </summary>
        private static string Encode(string? value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
