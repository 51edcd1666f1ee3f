// Stand-in for the back-end server's store: the data file's shapes, read once at start; what the
// client posts is kept in these lists for the run.
using System.Globalization;
using Data.Entities;
using SharedLibrary.Dto;

namespace ServerApi;

public class StandInData
{
    public List<StandInUser> Users { get; set; } = new();
    public List<Symbol> Symbols { get; set; } = new();
    public List<Currency> Currencies { get; set; } = new();
    public Dictionary<string, double> Quotes { get; set; } = new();
    public Dictionary<string, List<string>> Settings { get; set; } = new();
    public List<StoredStrategy> Strategies { get; set; } = new();
    public List<Sentiment> Sentiments { get; set; } = new();
    public List<StoredParameters> TradingModelParameters { get; set; } = new();
    public List<StoredBroker> Brokers { get; set; } = new();
    public List<Trade> Trades { get; set; } = new();
    public List<DailySeries> Daily { get; set; } = new();
    public List<IntradaySeries> Intraday { get; set; } = new();
    public List<ClosedTrade> ClosedTrades { get; set; } = new();
    public List<StoredSimTrade> SimTrades { get; set; } = new();

    /// <summary>
    /// Daily closes of a symbol, one a business day from the series' first day.
    /// </summary>
    public List<MarketDto> DailyRows(string symbol)
    {
        var series = Daily.FirstOrDefault(d => d.Symbol == symbol);
        var rows = new List<MarketDto>();
        if (series is null)
            return rows;
        var day = series.From;
        foreach (var close in series.Closes)
        {
            while (day.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday)
                day = day.AddDays(1);
            rows.Add(new MarketDto { Timestamp = day, Close = close });
            day = day.AddDays(1);
        }
        return rows;
    }
}

public class StandInUser
{
    public string Name { get; set; } = string.Empty;
    public List<string> Roles { get; set; } = new();
}

public class StoredStrategy
{
    public string Symbol { get; set; } = string.Empty;
    public int Type { get; set; }
    public DateTime Date { get; set; }
    public DateTime ValidUntil { get; set; }
    public string StrategyName { get; set; } = string.Empty;
    public List<PerformanceDto> Performances { get; set; } = new();

    public bool ValidOn(DateTime day) => Date.Date <= day.Date && day.Date <= ValidUntil.Date;
}

public class StoredParameters : TradingModelParameters
{
    public string Symbol { get; set; } = string.Empty;
    public string Day { get; set; } = string.Empty;
}

public class StoredBroker : BrokerUserSettings
{
    public string User { get; set; } = string.Empty;
    public List<Account> Accounts { get; set; } = new();
    /// <summary>
    /// Per account: the leverage of each market kind.
    /// </summary>
    public Dictionary<string, Dictionary<string, int>> Leverages { get; set; } = new();
    /// <summary>
    /// Per symbol: minimum size, maximum size, size step.
    /// </summary>
    public Dictionary<string, double[]> DealingRules { get; set; } = new();
    public string? CurrentAccountId { get; set; }
}

public class StoredSimTrade : TradeSimulation
{
    public string SimId { get; set; } = string.Empty;
    public string Symbol { get; set; } = string.Empty;
    public int StrategyType { get; set; }
    public string OpenDay { get; set; } = string.Empty;
}

public class DailySeries
{
    public string Symbol { get; set; } = string.Empty;
    public DateTime From { get; set; }
    public List<double> Closes { get; set; } = new();
}

public class IntradaySeries
{
    public string Symbol { get; set; } = string.Empty;
    public string Day { get; set; } = string.Empty;
    public string Start { get; set; } = "09:30";
    public int Minutes { get; set; }
    /// <summary>
    /// Open, high, low, close, volume of each bar.
    /// </summary>
    public List<double[]> Rows { get; set; } = new();

    public List<Market> Bars()
    {
        var start = DateTime.ParseExact(Day + Start, "yyyyMMddHH:mm", CultureInfo.InvariantCulture);
        return Rows.Select((r, i) => new Market
        {
            Timestamp = start.AddMinutes(i * Minutes), Open = r[0], High = r[1], Low = r[2], Close = r[3], Volume = r[4]
        }).ToList();
    }
}

public class ClosedTrade
{
    public string User { get; set; } = string.Empty;
    public string Symbol { get; set; } = string.Empty;
    public int StrategyType { get; set; }
    public string Day { get; set; } = string.Empty;
    public double PL { get; set; }
}
