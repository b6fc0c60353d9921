/*
 * Base contract for OneHub services: a current connection flag plus its change stream.
 */
namespace CYTEREN.Domain.Services.Common;

public interface IOneHubService
{
    IObservable<bool> IsConnectedChanged { get; }

    bool IsConnected { get;  }
}
