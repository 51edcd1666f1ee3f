/*
 * Routes every /authentication/{action} request to the framework's RemoteAuthenticatorView, which
 * runs the sign-in, sign-out and callback steps named by the action, inside an empty layout.
 */
using BlazorClient.Client.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Configuration;

namespace BlazorClient.Client.Pages;

[Layout(typeof(EmptyLayout))]
[Route("/authentication/{action}")]

public class Authentication : ComponentBase
{
    [Parameter]
    public string Action { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RemoteAuthenticatorView>(0);
        // Action is the route segment, for example login-callback.
        builder.AddComponentParameter(1, nameof(RemoteAuthenticatorView.Action), Action);
        builder.CloseComponent();
    }
}
