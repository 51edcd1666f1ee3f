/*
 * Loads one day of market bars for a fixed symbol from the data service, turns them into chart
 * points and records the session's high, low, open and close. Initialization fetches the bars,
 * labels the day Long or Short, shows every bar, then hooks application manager events and sets
 * the current user. AddData reveals one more bar per call by rebuilding the whole series, and
 * Dispose removes the event handlers added during initialization.
 */
using BlazorClient.Client.Components;
using BlazorClient.Client.Models;
using BlazorClient.Client.Services;
using ClientLibrary.Application;
using Data.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace BlazorClient.Client.Pages;

[Authorize(Roles = nameof(UserApplicationRole.Admin) + "," + nameof(UserApplicationRole.ALBEZAUser))]
[Route("/test")]
public partial class Test : ComponentBase, IDisposable
{
    /// <summary>
    /// Passed to SetUserAsync once the chart data is built.
    /// </summary>
    [CascadingParameter]
    private Task<AuthenticationState>? AuthenticationStateTask { get; set; } = default!;

    [Inject]
    private ApplicationManager? ApplicationManager { get; set; } = default!;

    [Inject]
    private NavigationManager? NavManager { get; set; } = default!;

    [Inject]
    private IJSRuntime JsRuntime { get; set; } = default!;

    [Inject]
    private IDataService? _dataService { get; set; } = default!;


    /// <summary>
    /// Day and Symbol are the arguments of the GetMarket query.
    /// </summary>
    private string Day { get; set; } = "20230405";

    private string Symbol { get; set; } = "SPX";

    private TelerikChart TelerikChart { get; set; } = default!;

    private ObservableCollection<StockDataPoint> ChartData { get; set; } = new ObservableCollection<StockDataPoint>();

    private AutoResetEvent AutoResetEvent { get; set; } = new AutoResetEvent(false);

    private List<Market> MrkList { get; set; } = default!;

    private System.Threading.Timer? ChartTimer { get; set; } = default!;

    /// <summary>
    /// Number of visible bars; a bar at index DataIndex or above is zero-filled but keeps its
    /// timestamp.
    /// </summary>
    private int DataIndex { get; set; }

    /// <summary>
    /// Low and High start at opposite extremes so the first bar replaces them; they are not reset
    /// between builds.
    /// </summary>
    private double Low { get; set; } = Double.MaxValue;

    private double High { get; set; } = Double.MinValue;

    private int HighIndex { get; set; }

    private int LowIndex { get; set; }

    private double Open { get; set; }

    private double Close { get; set; }

    private bool Initialized { get; set; }

    
    private string Strategy { get; set; } = string.Empty;

    private void BuildChart()
    {

        ChartData = new ObservableCollection<StockDataPoint>();
        int i = 0;

        foreach (Market market in MrkList)
        {
            // With DataIndex 3 and five bars, bars 0 to 2 keep their prices and bars 3 and 4 show
            // zeros.
            ChartData.Add(new StockDataPoint()
            {
                Date = market.Timestamp,
                Close = i >= DataIndex ? 0 : market.Close,
                High = i >= DataIndex ? 0 : market.High,
                Low = i >= DataIndex ? 0 : market.Low,
                Open = i >= DataIndex ? 0 : market.Open,
                Volume = i >= DataIndex ? 0 : market.Volume
            });

            // The extremes scan every bar, hidden ones included, and the strict comparison keeps
            // the first index of a tie.
            if (market.High > High)
            {
                High = market.High;
                HighIndex = i;
            }

            if (market.Low < Low)
            {
                Low = market.Low;
                LowIndex = i;
            }

            i++;
        }

    }

    protected override async Task OnInitializedAsync()
    {
        MrkList = await _dataService!.GetMarket(Day, Symbol);

        // An empty result throws ArgumentOutOfRangeException here.
        Open = MrkList[0].Open;
        Close = MrkList[MrkList.Count - 1].Close;

        // Equal open and close gives "Short".
        Strategy = Open < Close ? "Long" : "Short";

        // Every bar is visible after initialization.
        DataIndex = MrkList.Count;
        BuildChart();

        ChartReady = true;

        // These subscriptions must match the removals in Dispose.
        ApplicationManager!.OnRegistered += StateHasChanged;
        ApplicationManager.OnUserChange += OnUserChange;
        await ApplicationManager!.SetUserAsync(AuthenticationStateTask!);
        Initialized = true;

        await base.OnInitializedAsync();
    }


    /// <summary>
    /// Fits the TimerCallback signature; DataIndex 9 of 10 becomes 10, which fills the last bar and
    /// disposes ChartTimer.
    /// </summary>
    void AddData(object stateInfo)
    {
        Console.WriteLine($"AddData|> DataIndex:{DataIndex}");
        ChartReady = false;
        // tells blazor to run the full rerender
        StateHasChanged();

        DataIndex++;
        BuildChart();
        if (DataIndex == MrkList.Count)
        {
            ChartTimer?.Dispose();
        }

        TelerikChart.Refresh();
        ChartReady = true;

        // tells blazor to run the full rerender
        StateHasChanged();
    }


    /// <summary>
    /// As async void, the simulation start runs without being awaited by the raiser of the event.
    /// </summary>
    private async void OnUserChange()
    {
        await ApplicationManager!.InitSimulation(NavManager!, JsRuntime);
    }

    public void Dispose()
    {
        ApplicationManager!.OnRegistered -= StateHasChanged;
        ApplicationManager.OnUserChange -= OnUserChange;
    }

    private bool ChartReady { get; set; } = false;

    /// <summary>
    /// The clicked data item is cast back to the StockDataPoint type that BuildChart creates.
    /// </summary>
    static void OnChartSeriesClick(ChartSeriesClickEventArgs args)
    {
        StockDataPoint ds = (StockDataPoint)args.DataItem;
        Console.WriteLine($"High:{ds.High}");
    }
}
