/*
 * Reads and saves a user's broker list and settings through the server API, using the same named
 * HttpClient as the data service; reads return the deserialized JSON as is, and a save throws on a
 * non-success status.
 */
using SharedLibrary.Dto;
using System.Net.Http.Json;
using Data.Entities;
using System.Text.Json;

namespace BlazorClient.Client.Services;

public class UserService : IUserService
{
    private readonly HttpClient _httpClient;

    public UserService(IHttpClientFactory httpClientFactory)
    {
        _httpClient = httpClientFactory.CreateClient("BXT.ServerAPI");
    }

    public async Task<List<BrokerUserSettings>?> GetAllBrokers(string userName)
    {
        return await _httpClient.GetFromJsonAsync<List<BrokerUserSettings>?>($"/api/user/settings/brokers?userName=" + Uri.EscapeDataString(userName));
    }

    public async Task<SettingsDto?> GetSettings(string userId)
    {
        // The user id goes into the path as given, while the broker call escapes the user name as
        // a query value.
        return await _httpClient.GetFromJsonAsync<SettingsDto>("/api/user/settings/" + userId);
    }

    public async Task SaveSettings(string userId, SettingsDto settings)
    {
        var response = await _httpClient.PutAsJsonAsync("/api/user/settings/" + userId, settings);
        response.EnsureSuccessStatusCode();
    }
}
