/*
 * Pairs a connection state with an optional error code; Disconnected and Failed both count as
 * disconnected.
 */
namespace CYTEREN.Domain.Services.Common;

public record struct ConnectionStatus(ConnectionState State, ConnectionStateCode? Error = null)
{
  public bool IsDisconnected
  {
    get
    {
      switch (State)
      {
        case ConnectionState.Disconnected:
        case ConnectionState.Failed:
          return true;
        default:
          return false;
      }
    }
  }
}
