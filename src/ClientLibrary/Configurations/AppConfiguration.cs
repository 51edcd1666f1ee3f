namespace ClientLibrary.Configurations;

/// <summary>
/// Bound from wwwroot/appsettings.json at start.
/// </summary>
public class AppConfiguration
{
    public ApiConfiguration ApiConfiguration { get; set; } = new();
}

public class ApiConfiguration
{
    public string BaseUrl { get; set; } = string.Empty;
}
