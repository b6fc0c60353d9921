/*
 * Connection outcomes reported to the client, ranging from Ok through authentication, licensing,
 * soft-phone and transport failures to Unknown.
 */
namespace CYTEREN.Domain.Services.Common;

/// <summary>
/// Exported grpc error code
/// </summary>
public enum ConnectionStateCode
{
    Ok,

    Unauthenticated,

    ResourceExhausted,

    PermissionDenied,

    NotFound,

    IncompatibleServerVersion,

    TerminalServerLicense,

    SoftPhoneRegisteredElsewhere,

    GrpcFailed,

    Timeout,

    Cancelled,

    SoftPhoneLicenseRequired,

    Unknown
}
