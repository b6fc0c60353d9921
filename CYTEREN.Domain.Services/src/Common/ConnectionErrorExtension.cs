/*
 * Maps gRPC status codes, HTTP status codes and HttpRequestError values onto the application's
 * connection state codes, service connection states and recovery failure kinds. It also answers
 * two questions about a state code: whether it is an authentication error and whether it forces a
 * logout. Every mapping is a switch with a fallback arm, so unlisted values still get a result.
 */
using System.Net;
using System.Net.Http;
using Grpc.Core;
using CYTEREN.Domain.Services.Connection.Models;

namespace CYTEREN.Domain.Services.Common;

public static class ConnectionErrorExtension
{
  /// <summary>
  /// The only way in to the private StatusCode overload below.
  /// </summary>
  public static ConnectionStateCode ToConnectionError(this RpcException rpcException)
  {
    return ToConnectionError(rpcException.StatusCode);
  }

  /// <summary>
  /// Several transport faults share one code: Internal, Unavailable, DataLoss and NotFound all
  /// become NotFound, and only values outside the listed ones reach GrpcFailed.
  /// </summary>
  private static ConnectionStateCode ToConnectionError(this StatusCode statusCode)
  {
    return statusCode switch
    {
      StatusCode.OK => ConnectionStateCode.Ok,
      StatusCode.Unauthenticated => ConnectionStateCode.Unauthenticated,
      StatusCode.ResourceExhausted => ConnectionStateCode.ResourceExhausted,
      StatusCode.PermissionDenied => ConnectionStateCode.PermissionDenied,
      StatusCode.Cancelled or StatusCode.Aborted => ConnectionStateCode.Cancelled,
      StatusCode.DeadlineExceeded => ConnectionStateCode.Timeout,
      StatusCode.Internal or StatusCode.Unavailable or StatusCode.DataLoss or StatusCode.NotFound => ConnectionStateCode.NotFound,
      StatusCode.Unknown or StatusCode.InvalidArgument or StatusCode.FailedPrecondition or StatusCode.OutOfRange or StatusCode.AlreadyExists or StatusCode.Unimplemented => ConnectionStateCode.Unknown,
      _ => ConnectionStateCode.GrpcFailed
    };
  }

  /// <summary>
  /// PermissionDenied and ResourceExhausted count as Unauthenticated here, unlike
  /// ToConnectionError, which keeps them as separate codes.
  /// </summary>
  public static OneHubServiceConnectionState ToOneHubServiceConnectionState(this StatusCode statusCode)
  {
    return statusCode switch
    {
      StatusCode.OK => OneHubServiceConnectionState.Connected,
      StatusCode.PermissionDenied or StatusCode.ResourceExhausted or StatusCode.Unauthenticated => OneHubServiceConnectionState.Unauthenticated,
      StatusCode.Cancelled or StatusCode.Aborted => OneHubServiceConnectionState.Disconnected,
      _ => OneHubServiceConnectionState.Failed
    };
  }


  /// <summary>
  /// Rate limiting (429) and 503 are treated as Timeout; any other code, including 2xx codes other
  /// than 200, becomes Unknown.
  /// </summary>
  public static ConnectionStateCode ToConnectionStateCode(this HttpStatusCode httpStatusCode)
  {
    return httpStatusCode switch
    {
      HttpStatusCode.OK => ConnectionStateCode.Ok,
      HttpStatusCode.NotFound or HttpStatusCode.Gone => ConnectionStateCode.NotFound,
      HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden => ConnectionStateCode.Unauthenticated,
      HttpStatusCode.RequestTimeout or HttpStatusCode.TooManyRequests or HttpStatusCode.ServiceUnavailable or HttpStatusCode.GatewayTimeout => ConnectionStateCode.Timeout,
      _ => ConnectionStateCode.Unknown
    };
  }

  /// <summary>
  /// Unknown and any unlisted error fall to NotFound; ConfigurationLimitExceeded is grouped with
  /// the authentication failures.
  /// </summary>
  public static ConnectionStateCode ToConnectionStateCode(this HttpRequestError error)
  {
    return error switch
    {
      HttpRequestError.ConnectionError => ConnectionStateCode.Timeout,
      HttpRequestError.SecureConnectionError => ConnectionStateCode.Unauthenticated,
      HttpRequestError.HttpProtocolError => ConnectionStateCode.GrpcFailed,
      HttpRequestError.ExtendedConnectNotSupported => ConnectionStateCode.GrpcFailed,
      HttpRequestError.VersionNegotiationError => ConnectionStateCode.GrpcFailed,
      HttpRequestError.UserAuthenticationError => ConnectionStateCode.Unauthenticated,
      HttpRequestError.InvalidResponse => ConnectionStateCode.GrpcFailed,
      HttpRequestError.ResponseEnded => ConnectionStateCode.GrpcFailed,
      HttpRequestError.ConfigurationLimitExceeded => ConnectionStateCode.Unauthenticated,
      HttpRequestError.Unknown => ConnectionStateCode.NotFound,
      _ => ConnectionStateCode.NotFound
    };
  }

  /// <summary>
  /// Narrower than NeedsLogout: PermissionDenied and the license or registration codes are not
  /// authentication errors.
  /// </summary>
  public static bool IsAuthenticationError(this ConnectionStateCode connectionStateCode)
  {
    return connectionStateCode == ConnectionStateCode.Unauthenticated;
  }

  /// <summary>
  /// Example: a PermissionDenied gRPC status maps to ConnectionStateCode.PermissionDenied via
  /// ToConnectionError and therefore needs a logout.
  /// </summary>
  public static bool NeedsLogout(this ConnectionStateCode connectionStateCode)
  {
    switch (connectionStateCode)
    {
      case ConnectionStateCode.Unauthenticated:
      case ConnectionStateCode.PermissionDenied:
      case ConnectionStateCode.IncompatibleServerVersion:
      case ConnectionStateCode.TerminalServerLicense:
      case ConnectionStateCode.SoftPhoneRegisteredElsewhere:
      case ConnectionStateCode.SoftPhoneLicenseRequired:
        return true;
      default:
        return false;
    }
  }

  public static RecoveryFailureKind ClassifyFailure(this RpcException rpcException)
  {
    return ClassifyFailure(rpcException.StatusCode);
  }

  /// <summary>
  /// ResourceExhausted counts as an Auth failure alongside Unauthenticated, while PermissionDenied,
  /// Cancelled and the remaining unlisted codes are NonRetryable.
  /// </summary>
  public static RecoveryFailureKind ClassifyFailure(this StatusCode statusCode)
  {
    return statusCode switch
    {
      StatusCode.ResourceExhausted or StatusCode.Unauthenticated => RecoveryFailureKind.Auth,
      StatusCode.Unavailable or StatusCode.DeadlineExceeded or StatusCode.NotFound or StatusCode.Internal or StatusCode.Unknown or StatusCode.DataLoss =>
        RecoveryFailureKind.Retryable,
      _ => RecoveryFailureKind.NonRetryable
    };
  }
}
