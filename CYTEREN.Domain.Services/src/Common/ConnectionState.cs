namespace CYTEREN.Domain.Services.Common;

/// <summary>
/// Overall connection lifecycle; Failed is an end state, separate from Disconnected.
/// </summary>
public enum ConnectionState
{
    /// <summary>
    /// Initial state, not yet connected.
    /// </summary>
    Disconnected,

    /// <summary>
    /// Loading .env file is not yet finished or connecting to the OneHub API Service is in progress.
    /// </summary>
    Connecting,

    /// <summary>
    /// Normal operation.
    /// </summary>
    Connected,

    /// <summary>
    /// Failed to load the .env file or to connect to the OneHub API Service.
    /// </summary>
    Failed,
}
