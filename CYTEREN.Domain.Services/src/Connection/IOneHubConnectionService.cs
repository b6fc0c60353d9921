/*
 * Tracks the shared gRPC connection. It publishes the current CallInvoker, gRPC permission, the
 * aggregated service status and a login-required code, and each service reports its own state by
 * name through SetServiceConnectionState.
 */
using System.Reactive;
using Grpc.Core;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection.Models;

namespace CYTEREN.Domain.Services.Connection;

public interface IOneHubConnectionService
{
    IObservable<CallInvoker> GrpcInvokerChanged { get; }

    IObservable<bool> HasGrpcPermission { get; }

    IObservable<OneHubServicesConnectionStatus> ServicesConnectionStatusChanged { get; }

    IObservable<ConnectionStateCode> LoginFormRequiredChanged { get; }

    CancellationToken ConnectionToken { get;  }

    void SetServiceConnectionState(string serviceName, OneHubServiceConnectionState serviceConnectionState);

    void UpdateHasGrpcPermission(bool hasGrpcPermission);

    bool ServicesConnected();

    bool ServicesDisconnected();

    /// <summary>
    /// Takes the RpcException from a failed stream and hands it to the connection logic.
    /// </summary>
    Task HandleStreamFailureAsync(RpcException ex);
}
