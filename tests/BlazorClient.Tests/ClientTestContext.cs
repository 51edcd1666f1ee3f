using System.Globalization;
using System.Net;
using System.Net.Http.Json;
using Allegiance.Blazor.Highcharts.Services;
using BlazorClient.Client.Services;
using Bunit;
using Bunit.TestDoubles;
using ClientLibrary.Application;
using ClientLibrary.Configurations;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.DependencyInjection;

namespace BlazorClient.Tests;

/// <summary>
/// Answers the client's HTTP calls from routes a test sets ("GET /api/currency"), and records
/// every request with its body. An unknown route answers 404.
/// </summary>
public class ServerAnswers : HttpMessageHandler
{
    public Dictionary<string, Func<HttpRequestMessage, object?>> Routes { get; } = new();
    public List<(HttpRequestMessage Request, string? Body)> Requests { get; } = new();

    public void Answer(string route, object? body) => Routes[route] = _ => body;

    public string? BodyOf(string route) => Requests.LastOrDefault(r => $"{r.Request.Method} {r.Request.RequestUri!.AbsolutePath}" == route).Body;

    public static string Query(HttpRequestMessage request, string name) =>
        System.Web.HttpUtility.ParseQueryString(request.RequestUri!.Query)[name] ?? string.Empty;

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        await Task.Yield(); // answers come later, as over a network
        var body = request.Content is null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
        Requests.Add((request, body));
        return Routes.TryGetValue($"{request.Method} {request.RequestUri!.AbsolutePath}", out var answer)
            ? new HttpResponseMessage(HttpStatusCode.OK) { Content = JsonContent.Create(answer(request)) }
            : new HttpResponseMessage(HttpStatusCode.NotFound);
    }
}

/// <summary>
/// A bunit context with the client's services joined as Program.cs joins them, the server's
/// answers given by <see cref="Server"/> and, unless told otherwise, the user "mario" signed in
/// with role Admin.
/// </summary>
public class ClientTestContext : BunitContext
{
    public ServerAnswers Server { get; } = new();
    public BunitAuthorizationContext Auth { get; }

    public ClientTestContext(bool signedIn = true)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        JSInterop.Mode = JSRuntimeMode.Loose;
        Auth = AddAuthorization();
        if (signedIn)
        {
            Auth.SetAuthorized("mario");
            Auth.SetRoles("Admin");
        }

        Services.AddSingleton(new AppConfiguration { ApiConfiguration = { BaseUrl = "http://localhost:5080" } });
        Services.AddOptions<RemoteAuthenticationOptions<OidcProviderOptions>>().Configure(o => o.ProviderOptions.ClientId = "bxt-client");
        Services.AddSingleton<PageTitleService>();
        Services.AddScoped<ApplicationManager>();
        Services.AddScoped<IDataService, DataService>();
        Services.AddScoped<IUserService, UserService>();
        Services.AddScoped<IBrokerService, BrokerService>();
        Services.AddScoped<IChartService, ChartService>();
        foreach (var clientName in new[] { "BXT.ServerAPI", "ALBEZA.ServerAPI" })
        {
            Services.AddHttpClient(clientName, client => client.BaseAddress = new Uri("http://localhost:5080"))
                .ConfigurePrimaryHttpMessageHandler(() => Server);
        }
    }
}
