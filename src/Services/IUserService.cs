/*
 * Declares per-user settings access: reading and saving SettingsDto by user id, and listing broker
 * settings by user name.
 */
using Data.Entities;
using SharedLibrary.Dto;
using System.Net.Http.Json;

namespace BlazorClient.Client.Services
{
    public interface IUserService
    {
        Task<SettingsDto> GetSettings(string userId);
        Task<List<BrokerUserSettings>> GetAllBrokers(string userName);
        Task SaveSettings(string userId, SettingsDto settings);
    }
}
