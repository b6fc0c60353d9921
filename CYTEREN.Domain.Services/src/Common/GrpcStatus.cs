/*
 * Bundles a gRPC call invoker with a flag telling whether permission is held.
 */
using Grpc.Core;

namespace CYTEREN.Domain.Services.Common;

public record GrpcStatus(CallInvoker CallInvoker, bool HasPermission);
