namespace BlazorClient.Client;

/// <summary>
/// Role names as the sign-in provider sends them in the "role" claim.
/// </summary>
public enum UserApplicationRole
{
    Admin,
    ALBEZAUser
}
