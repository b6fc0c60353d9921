/*
 * Per-service states reported through SetServiceConnectionState.
 */
namespace CYTEREN.Domain.Services.Connection.Models;

public enum OneHubServiceConnectionState
{
    Disconnected,
    Disconnecting,
    Initializing,
    Initialized,
    Connected,
    Failed,
    Unauthenticated,
}
