namespace CYTEREN.Domain.Services.Call.Models;

/// <summary>
/// Zero is Unspecified, the default of an unset value.
/// </summary>
public enum OneHubCallDirection
{
    // ReSharper disable once UnusedMember.Global
    Unspecified = 0,
    Inbound = 1,
    Outbound = 2
}
