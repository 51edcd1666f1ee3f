/*
 * Serves as a role-restricted placeholder profile page at /user-profile that sets the shared page
 * title and renders a browser tab title plus a centered coming-soon heading.
 */
using BlazorClient.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorClient.Client.Pages
{
    /// <summary>
    /// Same role rule as the logout page: Admin or ALBEZAUser, comma-separated.
    /// </summary>
    [Authorize(Roles = nameof(UserApplicationRole.Admin) + "," + nameof(UserApplicationRole.ALBEZAUser))]
    [Route("/user-profile")]

    public class UserProfile : ComponentBase
    {
        [Inject]
        private PageTitleService? TitleService { get; set; }

        protected override void OnInitialized()
        {
            TitleService!.SetPageTitle("User Profile");

            base.OnInitialized();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle takes its text as a ChildContent render fragment. The inner builder
            // continues the sequence numbering, which must stay constant for each call site so the
            // renderer can diff frames.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(2, "ALBEZA - User Profile");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");
            builder.AddMarkupContent(4, "<div class=\"container\"><div class=\"row justify-content-center\"><h1 style=\"text-align: center\" class=\"mt-5\">User Profile: coming soon</h1></div></div>");
        }
    }
}
