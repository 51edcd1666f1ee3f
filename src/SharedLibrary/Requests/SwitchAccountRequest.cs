namespace SharedLibrary.Requests;

public class SwitchAccountRequest
{
    public string AccountId { get; set; } = string.Empty;
}
