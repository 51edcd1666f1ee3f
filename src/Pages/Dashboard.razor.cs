/*
 * Holds the view state of a dashboard page: the shown date and month labels, whether moving to the
 * next month is allowed, and a loading flag.
 */
using System.Globalization;
using SharedLibrary.Dto;
using BlazorClient.Client.Services;
using Data.Entities;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace BlazorClient.Client.Pages;

public class DashboardInfo
{
    public DateTime DashboardTime { get; set; } = DateTime.Now;

    private bool _nextEnabled = true;
    public bool NextEnabled
    {
        get { return _nextEnabled; }
        set { _nextEnabled = value; }
    }
    /// <summary>
    /// Set once at construction from the current month, using en-US names whatever the browser
    /// culture is.
    /// </summary>
    public string MonthName { get; set; } = new CultureInfo("en-US").DateTimeFormat.GetMonthName(DateTime.Now.Month);
    public string NextMonthName { get; set; }
    public string PrevMonthName { get; set; }
    public bool IsLoading { get; set; }
}
