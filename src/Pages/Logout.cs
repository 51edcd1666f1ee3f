using BlazorClient.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorClient.Client.Pages
{
    /// <summary>
    /// Only the Admin or ALBEZAUser role reaches this page; the two role names join into one
    /// comma-separated list.
    /// </summary>
    [Authorize(Roles = nameof(UserApplicationRole.Admin) + "," + nameof(UserApplicationRole.ALBEZAUser))]
    [Route("/logout")]
    public class Logout : ComponentBase
    {
        [Inject]
        private PageTitleService? TitleService { get; set; }

        protected override void OnInitialized()
        {
            // The null-forgiving operator relies on injection always supplying the service.
            TitleService!.SetPageTitle(string.Empty);

            base.OnInitialized();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1>Logout</h1>");
        }
    }
}
