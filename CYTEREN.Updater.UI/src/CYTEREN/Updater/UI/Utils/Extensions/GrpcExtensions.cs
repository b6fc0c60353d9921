/*
 * Lets a unary gRPC call run fire-and-forget while still observing its outcome. Cancellation is
 * logged at debug level, and any other failure is passed to the optional callback and then logged
 * as an error.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Grpc.Core;
using NLog;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Updater.UI.Utils.Extensions
{
    public static class GrpcExtensions
    {
        private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

        [SuppressMessage("Style", "VSTHRD100:Async void ist ungeeignet", Justification = $"Läuft im Fehlerfall in die Methode {nameof(Logger.Error)}!")]
        public static async void Await<TResponse>(this AsyncUnaryCall<TResponse> task, Action<Exception>? errorCallback = null)
        {
            // Callers cannot await an async void method, so every exception is caught here and
            // none escapes to the caller's context.
            try
            {
                await task;
            }
            catch (OperationCanceledException)
            {
                Logger.Debug("Operation canceled");
            }
            catch (Exception ex)
            {
                errorCallback?.Invoke(ex);
                Logger.Error(ex);
            }
        }
    }
}
