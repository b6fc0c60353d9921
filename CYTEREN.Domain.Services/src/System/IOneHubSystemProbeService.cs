/*
 * Checks server readiness through a supplied gRPC CallInvoker, cancellable by token.
 */
using Grpc.Core;

namespace CYTEREN.Domain.Services.System
{
    public interface IOneHubSystemProbeService
    {
        Task<bool> IsServerReadyAsync(CallInvoker callInvoker, CancellationToken cancellationToken);
    }
}
