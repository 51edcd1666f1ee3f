using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;

namespace ClientLibrary.Application;

/// <summary>
/// Holds who is signed in and how this browser is known to the simulation. Pages call
/// SetUserAsync on start; OnUserChange is raised only when the user name really changes.
/// </summary>
public class ApplicationManager
{
    private const string ClientIdKey = "bxt.clientId";

    public ApplicationManager(IOptionsSnapshot<RemoteAuthenticationOptions<OidcProviderOptions>> authenticationOptions)
    {
        OidcOpts = authenticationOptions.Value.ProviderOptions;
    }

    public event Action? OnUserChange;
    public event Action? OnRegistered;

    public string? Username { get; private set; }
    public OidcProviderOptions OidcOpts { get; }
    public string ClientId { get; private set; } = string.Empty;

    public async Task SetUserAsync(Task<AuthenticationState>? authenticationStateTask)
    {
        if (authenticationStateTask is null)
            return;
        var state = await authenticationStateTask;
        var username = state.User.Identity?.IsAuthenticated == true ? state.User.Identity.Name : null;
        if (username == Username)
            return;
        Username = username;
        OnUserChange?.Invoke();
    }

    /// <summary>
    /// Registers this browser for the simulation: the id is kept in the tab's session storage, so
    /// a reload keeps it, and names the user and the host it runs on.
    /// </summary>
    public async Task InitSimulation(NavigationManager navigationManager, IJSRuntime jsRuntime)
    {
        var clientId = await jsRuntime.InvokeAsync<string?>("sessionStorage.getItem", ClientIdKey);
        if (string.IsNullOrEmpty(clientId))
        {
            clientId = $"{Username}@{new Uri(navigationManager.BaseUri).Authority}/{Guid.NewGuid():N}";
            await jsRuntime.InvokeVoidAsync("sessionStorage.setItem", ClientIdKey, clientId);
        }
        ClientId = clientId;
        OnRegistered?.Invoke();
    }
}
