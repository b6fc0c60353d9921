/*
 * Turns call back on busy on or off for one call, given its id.
 */
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Call.CallBackOnBusy;

public interface IOneHubCallBackOnBusyService : IOneHubService
{
    Task ActivateCallBackOnBusyAsync(string callId);
    Task DeactivateCallBackOnBusyAsync(string callId);
}
