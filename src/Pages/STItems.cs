/*
 * PlInfo pairs two doubles, PL and PLPerc; STItem pairs an integer Id with Text.
 */
using Telerik.Blazor.Components;

namespace BlazorClient.Client.Pages;

public class PlInfo
{
    public double PL { get; set; }
    public double PLPerc { get; set; }
}

public class STItem 
{
    public int Id { get; set; }
    public string Text { get; set; } = null!;
}
