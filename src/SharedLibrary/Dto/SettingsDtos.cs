namespace SharedLibrary.Dto;

public class SettingsDto
{
    public List<SettingsSymbol> Symbols { get; set; } = new();
}

public class SettingsSymbol
{
    public string Symbol { get; set; } = string.Empty;
    public string ExtendedName { get; set; } = string.Empty;
    public bool Selected { get; set; }
    public double LatestPrice { get; set; }
    /// <summary>
    /// A fraction: 0.0123 is a 1.23 % change.
    /// </summary>
    public double PriceVariationLastDay { get; set; }
}
