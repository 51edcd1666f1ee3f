using Allegiance.Blazor.Highcharts.Services;
using BlazorClient.Client;
using BlazorClient.Client.Services;
using ClientLibrary.Application;
using ClientLibrary.Configurations;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

var appConfiguration = builder.Configuration.Get<AppConfiguration>() ?? new AppConfiguration();
var baseUrl = appConfiguration.ApiConfiguration.BaseUrl;
builder.Services.AddSingleton(appConfiguration);
builder.Services.AddSingleton<PageTitleService>();
builder.Services.AddScoped<ApplicationManager>();
builder.Services.AddScoped<IDataService, DataService>();
builder.Services.AddScoped<IUserService, UserService>();
builder.Services.AddScoped<IBrokerService, BrokerService>();
builder.Services.AddScoped<IChartService, ChartService>();

// Both named clients reach the same server and send the signed-in user's access token.
foreach (var clientName in new[] { "BXT.ServerAPI", "ALBEZA.ServerAPI" })
{
    builder.Services.AddHttpClient(clientName, client => client.BaseAddress = new Uri(baseUrl))
        .AddHttpMessageHandler(sp => sp.GetRequiredService<AuthorizationMessageHandler>()
            .ConfigureHandler(authorizedUrls: new[] { baseUrl }));
}

builder.Services.AddOidcAuthentication(options =>
{
    builder.Configuration.Bind("Oidc", options.ProviderOptions);
    options.UserOptions.RoleClaim = "role";
    options.UserOptions.NameClaim = "name";
});

await builder.Build().RunAsync();
