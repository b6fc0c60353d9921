namespace CYTEREN.Domain.Services.Queue.Models
{
    /// <summary>
    /// Order follows the call's progress from waiting to connected.
    /// </summary>
    public enum OneHubQueueCallState
    {
        Unspecified = 0,

        Waiting = 1,

        Ringing = 2,

        Connected = 3
    }
}
