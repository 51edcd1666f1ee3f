using Data.Entities;

namespace SharedLibrary.Dto;

public class TradeDto
{
    public int Id { get; set; }
    public string Symbol { get; set; } = string.Empty;
    public double Volume { get; set; }
    public string Day { get; set; } = string.Empty;
    public int StrategyType { get; set; }
    public string? User { get; set; }
    public double CTV { get; set; }
    public string StrategyName { get; set; } = string.Empty;
    public double MaxDrawdown { get; set; }
    public DateTime DateTimeSent { get; set; }
    public string BrokerName { get; set; } = string.Empty;
    public DateTime ValidUntil { get; set; }
    public int Leverage { get; set; }
    public string? BrokerAccountId { get; set; }
    public string Currency { get; set; } = string.Empty;
    public double StopLossTrailing { get; set; }
    public double MarginRequired { get; set; }

    public static TradeDto FromTrade(Trade trade)
    {
        return new TradeDto
        {
            Id = trade.Id,
            Symbol = trade.Symbol,
            Volume = trade.Volume,
            Day = trade.Day,
            StrategyType = trade.StrategyType,
            User = trade.User,
            CTV = trade.CTV,
            StrategyName = trade.StrategyName,
            MaxDrawdown = trade.MaxDrawdown,
            DateTimeSent = trade.DateTimeSent,
            BrokerName = trade.BrokerName,
            ValidUntil = trade.ValidUntil,
            Leverage = trade.Leverage,
            BrokerAccountId = trade.BrokerAccountId,
            Currency = trade.Currency,
            StopLossTrailing = trade.StopLossTrailing,
            MarginRequired = trade.MarginRequired
        };
    }
}

/// <summary>
/// One sent trade as the trade recap page shows it.
/// </summary>
public class TradeRecapDto
{
    public string Symbol { get; set; } = string.Empty;
    public string StrategyName { get; set; } = string.Empty;
    public double Volume { get; set; }
    public double CTV { get; set; }
    public double MaxDrawdown { get; set; }
    public double MarginRequired { get; set; }
    public double StopLossTrailing { get; set; }
    public int Leverage { get; set; }
    public string Currency { get; set; } = string.Empty;
    public string CurrencySymbol { get; set; } = string.Empty;
}
