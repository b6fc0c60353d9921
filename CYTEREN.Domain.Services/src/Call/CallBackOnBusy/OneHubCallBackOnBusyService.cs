/*
 * Activates and deactivates callback on busy for a call through the OneHub gRPC client, sending
 * each request via the base class's ExecuteWithRetryAsync.
 */
using System;
using System.Threading.Tasks;
using Google.Protobuf.WellKnownTypes;
using Jalvotro.Onehub.Api.V1.Ccbs;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Utils;
using ConnectionCallBackOnBusyService = Jalvotro.Onehub.Api.V1.Ccbs.CallBackOnBusyService.CallBackOnBusyServiceClient;

namespace CYTEREN.Domain.Services.Call.CallBackOnBusy
{
    public class OneHubCallBackOnBusyService(IOneHubConnectionService? oneHubConnectionService = null) : OneHubService<ConnectionCallBackOnBusyService>(oneHubConnectionService), IOneHubCallBackOnBusyService
    {
        /// <summary>
        /// A null or empty call id throws before the try block, so that error reaches the caller.
        /// Any failure after that point, including one from the retry helper, is only logged and
        /// the method completes normally. The request is built once, with the call id converted to
        /// its gRPC form, and the same instance is sent on every attempt.
        /// </summary>
        public async Task ActivateCallBackOnBusyAsync(string callId)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            try
            {
                var request = new ActivateCallBackOnBusyRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId)
                };

                await ExecuteWithRetryAsync((service, cancelToken) =>
                {
                    return service.ActivateCallBackOnBusyAsync(request, cancellationToken: cancelToken).ResponseAsync;
                });
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Works like ActivateCallBackOnBusyAsync: the same argument check, the same call id
        /// conversion and the same log-and-continue handling of failures.
        /// </summary>
        public async Task DeactivateCallBackOnBusyAsync(string callId)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            try
            {
                var request = new DeactivateCallBackOnBusyRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId)
                };

                await ExecuteWithRetryAsync((service, cancelToken) =>
                {
                    return service.DeactivateCallBackOnBusyAsync(request, cancellationToken: cancelToken).ResponseAsync;
                });
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }
    }
}
