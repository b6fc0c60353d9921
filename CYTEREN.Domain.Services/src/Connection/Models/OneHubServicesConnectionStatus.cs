/*
 * An immutable connection status compared by value, with shortcuts for whether its state is
 * exactly Connected or exactly Disconnected.
 */
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Connection.Models;

public record OneHubServicesConnectionStatus(string ConnectionId, OneHubServiceConnectionState ServicesConnectionState, ConnectionStateCode? ErrorCode = null)
{
    public bool Connected => ServicesConnectionState == OneHubServiceConnectionState.Connected;
    public bool Disconnected => ServicesConnectionState == OneHubServiceConnectionState.Disconnected;
}
