namespace SharedLibrary.Dto;

public class StrategyBriefDto
{
    public string Symbol { get; set; } = string.Empty;
    public DateTime Date { get; set; }
    public int Type { get; set; }
    public DateTime ValidUntil { get; set; }
    public string StrategyName { get; set; } = string.Empty;
    public string? SymbolExtendedTitle { get; set; }
    public SentimentDto? Sentiment { get; set; }
    public List<PerformanceDto> Performances { get; set; } = new();
}

public class PerformanceDto
{
    public string Title { get; set; } = string.Empty;
    public double Strategy { get; set; }
    public double Market { get; set; }
    public double Delta { get; set; }
}

public class StrategyDto
{
    public string Symbol { get; set; } = string.Empty;
    public string StrategyName { get; set; } = string.Empty;
    public DateTime ValudUntil { get; set; }
}

public class SentimentDto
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

public class MarketDto
{
    public DateTime Timestamp { get; set; }
    public double Close { get; set; }
}

public class FinModQuoteDto
{
    public double Price { get; set; }
}
