namespace Data.Entities;

public class Market
{
    public DateTime Timestamp { get; set; }
    public double Open { get; set; }
    public double High { get; set; }
    public double Low { get; set; }
    public double Close { get; set; }
    public double Volume { get; set; }
}

public class Symbol
{
    public string Title { get; set; } = string.Empty;
    public string ExtendedTitle { get; set; } = string.Empty;
    /// <summary>
    /// The market kind, as Preferences.GetLeverage takes it.
    /// </summary>
    public string Market { get; set; } = string.Empty;
}

public class BrokerUserSettings
{
    public string BrokerName { get; set; } = string.Empty;
    public string BrokerUsername { get; set; } = string.Empty;
    public string BrokerPassword { get; set; } = string.Empty;
    public string BrokerApiKey { get; set; } = string.Empty;
}

public class Trade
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
}

public class TradeSimulation
{
    public string? CloseDay { get; set; }
    public double PL { get; set; }
}

public class TradingModelParameters
{
    public double StopLoss { get; set; }
}

public class Currency
{
    public string CurrencyCode { get; set; } = string.Empty;
    public string CurrencySymbol { get; set; } = string.Empty;
}

public class Sentiment
{
    public string Day { get; set; } = string.Empty;
    public string Symbol { get; set; } = string.Empty;
    public decimal Positive1d { get; set; }
    public decimal Negative1d { get; set; }
    public decimal Positive7d { get; set; }
    public decimal Negative7d { get; set; }
    public decimal Sentiment1d { get; set; }
    public decimal Sentiment7d { get; set; }
}
