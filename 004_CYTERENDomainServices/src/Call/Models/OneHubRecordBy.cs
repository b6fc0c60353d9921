namespace CYTEREN.Domain.Services.Call.Models;

/// <summary>
/// Someone and User tell who started the recording.
/// </summary>
public enum OneHubRecordBy
{
    // ReSharper disable once UnusedMember.Global
    Unspecified = 0,
    Someone,
    User
}
