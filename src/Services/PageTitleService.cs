/*
 * Holds the current page title, starting as BXT, and raises TitleChanged after each SetPageTitle
 * so subscribers can re-render.
 */
namespace BlazorClient.Client.Services;

public class PageTitleService
{
    public event EventHandler? TitleChanged;
    public string PageTitle { get; private set; } = "BXT";

    public void SetPageTitle(string title)
    {
        PageTitle = title;
        TitleChanged?.Invoke(this, EventArgs.Empty);
    }
}
