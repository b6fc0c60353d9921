/*
 * Asks the server for its version over gRPC and counts a non-blank version string as proof that
 * the server is ready. A null invoker gives false without making any call.
 */
using System.Net.Http;
using Jalvotro.Onehub.Api.V1.System;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using SolvaRia.Utils.Utils;
using Empty = Google.Protobuf.WellKnownTypes.Empty;

namespace CYTEREN.Domain.Services.System;

/// <summary>
/// Probes the CYTEREN server via a lightweight gRPC call.
/// </summary>
public sealed class OneHubSystemProbeService : IOneHubSystemProbeService
{
    private readonly NLog.Logger _logger = NLogConfigurator.GetLogger4CurrentClass();

    /// <inheritdoc />
    public async Task<bool> IsServerReadyAsync(CallInvoker callInvoker, CancellationToken cancellationToken)
    {
        if (callInvoker == null)
        {
            return false;
        }

        var systemServiceClient = new SystemService.SystemServiceClient(callInvoker);
        // A failed RPC is not caught here, so its exception reaches the caller instead of becoming
        // false.
        var response = await systemServiceClient.GetServerVersionAsync(new Empty(), cancellationToken: cancellationToken)
            .ResponseAsync
            .ConfigureAwait(false);

        // A null, empty or whitespace-only version counts as not ready.
        var isReady = !string.IsNullOrWhiteSpace(response.Version);
        if (isReady)
        {
            _logger.Info($"Server probe validated with version {response.Version}");
        }
        else
        {
            _logger.Warn("Server probe returned an empty version.");
        }

        return isReady;
    }
}
