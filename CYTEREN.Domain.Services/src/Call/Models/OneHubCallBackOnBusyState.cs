namespace CYTEREN.Domain.Services.Call.Models;

/// <summary>
/// Numbering starts at 1, so a zero value matches no member.
/// </summary>
public enum OneHubCallBackOnBusyState
{
    // ReSharper disable once UnusedMember.Global
    Available = 1,
    Active = 2,
    Inactive = 3
}
