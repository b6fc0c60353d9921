namespace CYTEREN.Domain.Services.Call.Models;

/// <summary>
/// Someone and User tell who started the recording; Monitoring and Artificial (a supervisor listening
/// in, an automatic recording) mark a monitoring call (PhoneUtils).
/// </summary>
public enum OneHubRecordBy
{
    // ReSharper disable once UnusedMember.Global
    Unspecified = 0,
    Someone,
    User,
    Monitoring,
    Artificial
}
