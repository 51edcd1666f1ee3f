namespace SharedLibrary.Dto;

public class AllAccounts
{
    public List<Account> Accounts { get; set; } = new();
}

public class Account
{
    public string AccountId { get; set; } = string.Empty;
    public string AccountName { get; set; } = string.Empty;
    public bool Preferred { get; set; }
    public string Currency { get; set; } = string.Empty;
}

public class CapitalMarketDetails
{
    public DealingRules DealingRules { get; set; } = new();
}

public class DealingRules
{
    public DealingRule MinDealSize { get; set; } = new();
    public DealingRule MaxDealSize { get; set; } = new();
    public DealingRule MinSizeIncrement { get; set; } = new();
}

public class DealingRule
{
    public double Value { get; set; }
}

public class CapitalConfirm
{
}

/// <summary>
/// The broker's leverage per market kind, keyed by the kind (for example SHARES or INDICES).
/// </summary>
public class Preferences
{
    public Dictionary<string, LeverageSetting> Leverages { get; set; } = new();

    /// <summary>
    /// The current leverage of the given market kind; 1 when the broker names none for it.
    /// </summary>
    public int GetLeverage(string market)
    {
        return Leverages.TryGetValue(market, out var setting) ? setting.Current : 1;
    }
}

public class LeverageSetting
{
    public int Current { get; set; }
}
