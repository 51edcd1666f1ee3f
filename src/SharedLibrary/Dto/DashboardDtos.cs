namespace SharedLibrary.Dto;

public class DashboardDto
{
}

/// <summary>
/// Closed-trade P/L of one month: PlTable holds one list per symbol, aligned with DayList. The
/// collections start empty, so a failed request still gives a DTO that pages can iterate.
/// </summary>
public class DashboardHighchartsDto
{
    public Dictionary<string, List<double>> PlTable { get; set; } = new();
    public List<string> SymbolList { get; set; } = new();
    public List<string> DayList { get; set; } = new();
    public double AverageReturnPerTrade30Days { get; set; }
    public int NumTradeLast30Days { get; set; }
    public double TotalReturn30Days { get; set; }
}
