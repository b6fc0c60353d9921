using Jalvotro.Onehub.Api.V1.Call;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Transcription.Models;
using CYTEREN.Domain.Utils;
using CYTEREN.Utils.Extensions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using GrpcCallDirection = Jalvotro.Onehub.Api.V1.Types.CallDirection;

namespace CYTEREN.Domain.Services.Call
{
    /// <summary>
    /// Client-side view of the server's calls: commands go out over gRPC with retry, and one event
    /// stream keeps _callCache current. Every cache change is pushed on CallUpdated, so subscribers
    /// only ever see copies handed back by the cache, never the cached objects themselves.
    /// </summary>
    public class OneHubCallService : OneHubService<CallService.CallServiceClient>, IOneHubCallService
    {
        private readonly OneHubCallCache _callCache = new();
        /// <summary>
        /// Replay size 1 means a late subscriber at once gets the last changed call. It does not
        /// get the full list of calls, so anything that needs every call must subscribe before
        /// events start.
        /// </summary>
        private readonly ReplaySubject<OneHubCall> _callUpdatedSubject = new(1);
        private readonly ReplaySubject<CallTranscriptionReference> _callTranscriptionReferenceUpdatedSubject = new(1);
        private readonly ReplaySubject<OneHubAcceptCallRequested> _acceptCallRequestedSubject = new(1);
        private readonly ReplaySubject<OneHubCallBackOnBusyRequest> _callBackOnBusyRequestChangedSubject = new(1);

        public OneHubCallService(IOneHubConnectionService? oneHubConnectionService = null) : base(oneHubConnectionService)
        {
        }

        public IObservable<OneHubCall> CallUpdated => _callUpdatedSubject.AsObservable();

        public IObservable<CallTranscriptionReference> CallTranscriptionReferenceUpdated => _callTranscriptionReferenceUpdatedSubject.AsObservable();

        public IObservable<OneHubAcceptCallRequested> AcceptCallRequested => _acceptCallRequestedSubject.AsObservable();

        public IObservable<OneHubCallBackOnBusyRequest> CallBackOnBusyRequestChanged => _callBackOnBusyRequestChangedSubject.AsObservable();

        /// <summary>
        /// Creates a provisional call for an earlier <b>PlaceCall</b>-<c>requestedCallId</c>.
        /// <para>
        /// This allows the interface to display the destination number before the call was placed using <see cref="PlaceCallAsync">PlaceCall</see>.
        /// </para>
        /// <para>
        /// Once the backend responds with a callId, a <see cref="CallProvisionalChanged"/> event will be sent
        /// that either replaces the local provisional call with the given phone name (if not empty) or destination number.
        /// </para>
        /// <para>
        /// The provisional call state also allows the interface to update its verbiage to something like "connecting" properly.
        /// </para>
        /// </summary>
        /// <param name="requestedCallId">The requestedCallId generated e.g. via <see cref="Guid.ToString()"/>.</param>
        /// <param name="phoneNumber">Destination number</param>
        /// <param name="phoneName">Associate name for the destination number</param>
        public OneHubCall CreateProvisionalCall(string requestedCallId, string phoneNumber, string phoneName)
        {
            // Empty names are left out, so a blank phoneName gives an empty set rather than one
            // blank entry.
            HashSet<string> phoneNames = new();
            if (!string.IsNullOrEmpty(phoneName))
            {
                phoneNames.Add(phoneName);
            }

            // The call is keyed by requestedCallId until the server's CallCreated merges into it
            // through TryUpdateCall. The id passed to PlaceCallAsync must therefore match this one
            // exactly. If that id is already cached, the value returned comes from the out
            // parameter of TryAddCall.
            _callCache.TryAddCall(new OneHubCall(requestedCallId, OneHubCallState.Provisional, OneHubCallDirection.Outbound)
            {
                RemoteParticipant = new OneHubParticipant(string.Empty, phoneNumber, null),
                PhoneNames = phoneNames
            }, out var call);

            return call;
        }

        public void RemoveCall(string callId)
        {
            Logger.Debug($"Call of id {callId} removed");

            // An unknown id is a no-op. Unlike a disconnect, the removed call is published with
            // its state unchanged, and references to it from other calls are not cleared.
            _callCache.TryRemoveCall(callId, out var call);
            if (call == null)
            {
                return;
            }

            _callUpdatedSubject.OnNext(call);
        }

        /// <summary>
        /// Places a call to the given number.
        /// </summary>
        /// <param name="number">The phone number to place a call to.</param>
        /// <param name="requestedCallId">Optional parameter used to identify the callId instead of using the generated default</param>
        /// <param name="phoneId">Optional identifier used to specify which phone shall originate the call</param>
        /// <returns>The generated or given callId or null on error.</returns>
        public async Task<string?> PlaceCallAsync(string number, string? requestedCallId = null, string? phoneId = null)
        {
            // Empty is rejected as well as null, and both throw ArgumentNullException. This check
            // runs outside the try, so it reaches the caller instead of being logged.
            if (string.IsNullOrEmpty(number))
            {
                throw new ArgumentNullException(nameof(number));
            }

            // From here on, any failure, including RPC errors after the retries, is logged and
            // turned into a null result rather than thrown.
            try
            {
                var request = new PlaceCallRequest { Number = number };

                // With no requestedCallId, the server makes the id. No provisional call will match
                // it, so the call will be added as a new entry when it is created.
                if (!string.IsNullOrEmpty(requestedCallId))
                {
                    request.RequestedCallId = new Jalvotro.Onehub.Api.V1.Types.CallId() { Id = requestedCallId };
                }

                if (!string.IsNullOrEmpty(phoneId))
                {
                    request.PhoneId = new Jalvotro.Onehub.Api.V1.Types.PhoneId() { Id = phoneId };
                }

                var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                    await service.PlaceCallAsync(request, cancellationToken: cancelToken).ResponseAsync);
                // The id the server returns may differ from requestedCallId, and callers should
                // use it as the key for this call.
                return response?.CallId.Id;
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
            return null;
        }

        /// <summary>
        /// Requests a pickup for the first user in the given users queue.
        /// </summary>
        /// <param name="userId">The id of the user where the queues belong to to grab calls from.</param>
        /// <param name="phoneId">Optional identifier used to specify which phone shall originate the call</param>
        /// <returns>The callId of call we requested to pickup or null if no call was grabbed</returns>
        public async Task<string?> GrabCallByUserAsync(string userId, string? phoneId = null)
        {
            // Argument errors are thrown before the try, so they are not swallowed by the catch
            // below.
            ValidateUtils.EnsureNotNullOrEmpty(userId, nameof(userId));

            try
            {
                // Only UserId is set, and the group variant sets only GroupId. The server uses
                // whichever one is present.
                var request = new GrabCallRequest
                {
                    UserId = OneHubUtils.ConvertToGrpcUserId(userId)
                };

                if (!string.IsNullOrEmpty(phoneId))
                {
                    request.PhoneId = new Jalvotro.Onehub.Api.V1.Types.PhoneId() { Id = phoneId };
                }

                var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                    await service.GrabCallAsync(request, cancellationToken: cancelToken).ResponseAsync);

                // Null means the call failed or nothing was grabbed. The grabbed call appears in
                // the cache only later, through CallCreated.
                return response?.CallId.Id;
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return null;
        }

        /// <summary>
        /// Requests a pickup for the first call in the given group queue.
        /// </summary>
        /// <param name="groupId">The id of the group.</param>
        /// <param name="phoneId">Optional identifier used to specify which phone shall originate the call</param>
        /// <returns>The callId of call we requested to pickup or null if no call was grabbed</returns>
        public async Task<string?> GrabCallByGroupAsync(string groupId, string? phoneId = null)
        {
            ValidateUtils.EnsureNotNullOrEmpty(groupId, nameof(groupId));

            try
            {
                var request = new GrabCallRequest
                {
                    GroupId = OneHubUtils.ConvertToGrpcGroupId(groupId)
                };
                if (!string.IsNullOrEmpty(phoneId))
                {
                    request.PhoneId = new Jalvotro.Onehub.Api.V1.Types.PhoneId() { Id = phoneId };
                }

                var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                    await service.GrabCallAsync(request, cancellationToken: cancelToken).ResponseAsync);

                return response?.CallId.Id;
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return null;
        }

        /// <summary>
        /// Hangs up or rejects a call.
        /// </summary>
        /// <param name="callId">The id of the call to hangup</param>
        public async Task HangupCallAsync(string callId)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            // Command methods have no result. Failures are only logged, so the caller learns of
            // success only when the matching event arrives.
            try
            {
                var request = new HangupCallRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId)
                };

                // The local cache is not changed here. The call is removed only when
                // CallDisconnected arrives.
                await ExecuteWithRetryAsync<Empty>(async (service, cancelToken) =>
                    await service.HangupCallAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Puts the call on hold. The call will remain in this state until it gets resumed <see cref="ResumeCallAsync(string,string?)"/>
        /// </summary>
        /// <param name="callId">The id of the call to hold</param>
        public async Task HoldCallAsync(string callId)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            try
            {
                var request = new HoldCallRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId)
                };

                await ExecuteWithRetryAsync<Empty>(async (service, cancelToken) =>
                    await service.HoldCallAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Resumes a previously held call.
        /// </summary>
        /// <param name="callId">The identifier of the call.</param>
        /// <param name="phoneId">Optional identifier used to specify which phone should resume the call</param>
        public async Task ResumeCallAsync(string callId, string? phoneId = null)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            try
            {
                var request = new ResumeCallRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId)
                };

                if (!string.IsNullOrEmpty(phoneId))
                {
                    request.PhoneId = new Jalvotro.Onehub.Api.V1.Types.PhoneId() { Id = phoneId };
                }

                await ExecuteWithRetryAsync<Empty>(async (service, cancelToken) =>
                    await service.ResumeCallAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Forwards an unanswered call, depending on the number provided, using the devices call forwarding settings.
        /// </summary>
        /// <param name="callId">The id of call to forward.</param>
        /// <param name="number">
        /// The number to forward the call to. This should be one of:.
        /// <list type="bullet">
        /// <item><description>"Cfu" for unconditional forward.</description></item>
        /// <item><description>"Cfb" for forward on busy.</description></item>
        /// <item><description>"Cfna" for forward on no answer.</description></item>
        /// </list>
        /// </param>
        public async Task ForwardCallAsync(string callId, string number)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            if (string.IsNullOrEmpty(number))
            {
                throw new ArgumentNullException(nameof(number));
            }

            try
            {
                var request = new ForwardCallRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId),
                    Number = number
                };

                await ExecuteWithRetryAsync<Empty>(async (service, cancelToken) =>
                    await service.ForwardCallAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Transfers a known call <c>callId</c> to a parked call <c>callIdParked</c>.
        /// </summary>
        /// <param name="callId">The call identifier of the call to transfer to the parked call.</param>
        /// <param name="callIdParked">The call identifier of the parked call that has no connected remote.</param>
        public async Task TransferCallAsync(string callId, string callIdParked)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            if (string.IsNullOrEmpty(callIdParked))
            {
                throw new ArgumentNullException(nameof(callIdParked));
            }

            try
            {
                var request = new TransferCallRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId),
                    CallIdParked = new Jalvotro.Onehub.Api.V1.Types.CallId { Id = callIdParked }
                };

                await ExecuteWithRetryAsync<Empty>(async (service, cancelToken) =>
                    await service.TransferCallAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Places a call to a consultation destination and returns the callId of the consultation-call.
        /// </summary>
        /// <param name="callId">The callId of the call, where a consultation calls shall be started from.</param>
        /// <param name="number">The consulation-call destination number.</param>
        /// <param name="phoneId">Optional identifier used to specify which phone shall originate the call</param>
        /// <returns>The callId of the consultation call.</returns>
        public async Task<string?> PlaceConsultationCallAsync(string callId, string number, string? phoneId = null)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            if (string.IsNullOrEmpty(number))
            {
                throw new ArgumentNullException(nameof(number));
            }

            try
            {
                var request = new PlaceConsultationCallRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId),
                    Number = number,
                    PhoneId = !string.IsNullOrEmpty(phoneId) ? new Jalvotro.Onehub.Api.V1.Types.PhoneId { Id = phoneId } : null
                };

                var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                    await service.PlaceConsultationCallAsync(request, cancellationToken: cancelToken).ResponseAsync);

                return response?.CallId.Id;
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return null;
        }

        /// <summary>
        /// Transfers an ongoing consultation call, causing the consultation call to place the call
        /// of the initiating call on hold.
        /// <para>
        /// This method requires that both the source- and consultation-call are connected.
        /// </para>
        /// </summary>
        /// <remarks>
        /// Refer to <see cref="IsConsultationCallTransferAllowed"/> to check, whether this event is allowed for a given <paramref name="callId"/>.
        /// </remarks>
        /// <param name="callId">The callId of a connected consultation call.</param>
        public async Task TransferConsultationCallAsync(string callId)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            try
            {
                var request = new TransferConsultationCallRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId)
                };

                await ExecuteWithRetryAsync<Empty>(async (service, cancelToken) =>
                    await service.TransferConsultationCallAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Starts a recording on given call.
        /// </summary>
        /// <param name="callId">The id of the call to record.</param>
        public async Task RecordCallAsync(string callId)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            try
            {
                var request = new RecordCallRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId)
                };

                await ExecuteWithRetryAsync<Empty>(async (service, cancelToken) =>
                    await service.RecordCallAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Switches the phone on which the given call is processed.
        /// </summary>
        /// <param name="callId">The callId of the call to switch from one phone to another.</param>
        public async Task SwitchPhoneAsync(string callId)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            try
            {
                var request = new SwitchPhoneRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId)
                };

                await ExecuteWithRetryAsync<Empty>(async (service, cancelToken) =>
                    await service.SwitchPhoneAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Sends a call to held and transfers it to an orbit ticket in state <see cref="OrbitCallState.Ringing"/>.
        /// </summary>
        /// <param name="callId">The callId of the call, which is to be sent into orbit.</param>
        /// <param name="number">The orbit number, to which this call is to be transferred.</param>
        /// <param name="phoneId">Optional identifier used to specify which phone to use for parking the call</param>
        public async Task ParkAndOrbitAsync(string callId, string number, string? phoneId = null)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            if (string.IsNullOrEmpty(number))
            {
                throw new ArgumentNullException(nameof(number));
            }

            try
            {
                var request = new ParkAndOrbitRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId),
                    Number = number
                };

                if (!string.IsNullOrEmpty(phoneId))
                {
                    request.PhoneId = new Jalvotro.Onehub.Api.V1.Types.PhoneId { Id = phoneId };
                }

                await ExecuteWithRetryAsync<Empty>(async (service, cancelToken) =>
                    await service.ParkAndOrbitAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Sends given digits in RFC 2833 format.
        /// For each character in given digits string one event will be sent.
        /// </summary>
        /// <param name="callId">The identifier of the call.</param>
        /// <param name="digits">The digits to send.</param>
        public async Task SendDtmfAsync(string callId, string digits)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            if (string.IsNullOrEmpty(digits))
            {
                throw new ArgumentNullException(nameof(digits));
            }

            try
            {
                var request = new SendDtmfRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId),
                    Digits = digits
                };

                await ExecuteWithRetryAsync<Empty>(async (service, cancelToken) =>
                    await service.SendDtmfAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Instruct the backend call onto which device the call has to be fetched from.
        /// Also informs automatically other devices, that they have to release this call,
        /// if <see cref="SenderCallContext.PhoneId"/> is <b>not</b> empty. Otherwise call
        /// accept will be informative.
        /// </summary>
        /// <param name="callId">The identifier of the call.</param>
        /// <param name="context">The sender context which contains various information like PBXid, username or workstationId.</param>
        public async Task AcceptCallElsewhereAsync(string callId, string context)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            if (string.IsNullOrEmpty(context))
            {
                throw new ArgumentNullException(nameof(context));
            }

            try
            {
                var request = new AcceptCallElsewhereRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId),
                    Context = context
                };

                await ExecuteWithRetryAsync<Empty>(async (service, cancelToken) =>
                    await service.AcceptCallElsewhereAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Sets a key/value pair for a given call.
        /// </summary>
        /// <param name="callId">The identifier of the call.</param>
        /// <param name="key">The key of the data.</param>
        /// <param name="value">The value of the data.</param>
        public async Task SetCallDataAsync(string callId, string key, string value)
        {
            if (string.IsNullOrEmpty(callId))
            {
                throw new ArgumentNullException(nameof(callId));
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            // An empty value is allowed, so only null is rejected. Unlike key, value may be blank.
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            try
            {
                var request = new SetCallDataRequest
                {
                    CallId = OneHubUtils.ConvertToGrpcCallId(callId),
                    Key = key,
                    Value = value
                };

                await ExecuteWithRetryAsync<Empty>(async (service, cancelToken) =>
                    await service.SetCallDataAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        protected override async Task ActivateServiceAsync()
        {
            // The base service is activated first, so SubscribeEvents runs on a ready connection.
            await base.ActivateServiceAsync();

            // Each event is applied in the order it arrives on the stream, one at a time. Handlers
            // therefore rely on earlier events, such as CallCreated before CallStateChanged,
            // having already run. Event kinds not listed here are ignored.
            SubscribeEvents(async (CallService.CallServiceClient service, CancellationToken cancellationToken) =>
            {
                using var call = service.SubscribeCallEvents(new Empty(), cancellationToken: cancellationToken);
                await foreach (var response in call.ResponseStream.ReadAllAsync(cancellationToken))
                {
                    switch (response.CallEventCase)
                    {
                        case CallEventResponse.CallEventOneofCase.CallCreated:
                            OnCallCreated(response.CallCreated);
                            break;
                        case CallEventResponse.CallEventOneofCase.CallForwarded:
                            OnCallForwarded(response.CallForwarded);
                            break;
                        case CallEventResponse.CallEventOneofCase.CallProvisionalChanged:
                            OnCallProvisionalChanged(response.CallProvisionalChanged);
                            break;
                        case CallEventResponse.CallEventOneofCase.CallStateChanged:
                            OnCallStateChanged(response.CallStateChanged);
                            break;
                        case CallEventResponse.CallEventOneofCase.CallRecordingChanged:
                            OnCallRecordingChanged(response.CallRecordingChanged);
                            break;
                        case CallEventResponse.CallEventOneofCase.CallConferenceCreated:
                            OnCallConferenceCreated(response.CallConferenceCreated);
                            break;
                        case CallEventResponse.CallEventOneofCase.CallMetadataChanged:
                            OnCallMetadataChanged(response.CallMetadataChanged);
                            break;
                        case CallEventResponse.CallEventOneofCase.CallAcceptRequested:
                            OnCallAcceptRequested(response.CallAcceptRequested);
                            break;
                        case CallEventResponse.CallEventOneofCase.CallDataChanged:
                            OnCallDataChanged(response.CallDataChanged);
                            break;
                        case CallEventResponse.CallEventOneofCase.CallTranscriptionReferenceChanged:
                            OnCallTranscriptionReferenceChanged(response.CallTranscriptionReferenceChanged);
                            break;
                        case CallEventResponse.CallEventOneofCase.CallBotOutputChanged:
                            OnCallBotOutputChanged(response.CallBotOutputChanged);
                            break;
                        case CallEventResponse.CallEventOneofCase.CallDisconnected:
                            OnCallDisconnected(response.CallDisconnected);
                            break;
                        case CallEventResponse.CallEventOneofCase.CallBackOnBusyStateChanged:
                            OnCallBackOnBusyStateChanged(response.CallBackOnBusyStateChanged);
                            break;
                    }
                }
            });
        }

        private void OnCallCreated(CallCreatedEvent e)
        {
            foreach (var call in e.Calls)
            {
                var callId = call.CallId.Id;
                Logger.Debug($"Call of id {callId} created in state {call.CallState}");

                OneHubCall? changedCall = null;
                // Consultation calls are always added as new entries, even when outbound, so they
                // never merge into a provisional call. A merge would also drop ConsultationCallId,
                // because TryUpdateCall does not copy it.
                if (!string.IsNullOrEmpty(call.ConsultationCallId.Id)
                  || call.CallDirection == GrpcCallDirection.Inbound)
                {
                    if (!TryAddCall(callId, call, out changedCall))
                    {
                        // A consultation or inbound call that is already cached is skipped, and
                        // later calls in the same CallCreated batch are still added and published.
                        continue;
                    }
                }
                else if (call.CallDirection == GrpcCallDirection.Outbound
                  && !TryUpdateCall(callId, call, out changedCall)
                  // Try to add the call, if it was not known to our 'CallCache' beforehand.
                  && !TryAddCall(callId, call, out changedCall))
                {
                    // An outbound call is first merged into an existing entry, which may be a
                    // provisional one keyed by requestedCallId, and only added if no entry exists.
                    // If both fail, this call is skipped and the rest of the batch still handled.
                    continue;
                }

                if (changedCall == null)
                {
                    // A null result skips this call only; later calls in the batch are still
                    // published.
                    continue;
                }

                _callUpdatedSubject.OnNext(changedCall);
            }
        }

        private void OnCallForwarded(CallForwardedEvent e)
        {
            var callId = e.CallId.Id;
            Logger.Debug($"Call of id {callId} forwarded");

            _callCache.Update(callId,
              oneHubCall =>
              {
                  // An Update on an unknown callId yields a null updatedCall, and the event is
                  // then dropped without being published. The other field-update handlers below
                  // behave the same way.
                  oneHubCall.ForwardType = (OneHubForwardType)e.ForwardingDetails.ForwardType;
                  oneHubCall.ForwarderName = e.ForwardingDetails.ForwarderName;
                  oneHubCall.ForwarderNumber = e.ForwardingDetails.ForwarderNumber;
              }, out var updatedCall);

            if (updatedCall == null)
            {
                return;
            }

            _callUpdatedSubject.OnNext(updatedCall);
        }

        private void OnCallProvisionalChanged(CallProvisionalChangedEvent e)
        {
            var callId = e.CallId.Id;
            Logger.Debug($"Call provisionals of id {callId} changed. Local: {e.LocalParticipant.Number} / {e.LocalParticipant.Name}, remote {e.RemoteParticipant.Number} / {e.RemoteParticipant.Name},");

            _callCache.Update(callId,
              oneHubCall =>
              {
                  // Write changed participant parameters into the call object
                  oneHubCall.LocalParticipant = OneHubUtils.ConvertFromGrpcParticipant(e.LocalParticipant);
                  // Both participants are replaced as a whole, so any field the event leaves empty
                  // overwrites what was cached.
                  oneHubCall.RemoteParticipant = OneHubUtils.ConvertFromGrpcParticipant(e.RemoteParticipant);
                  oneHubCall.AvatarHash = e.AvatarHash;
                  oneHubCall.DoorLineCamUrl = e.DoorLineCamUrl;
                  oneHubCall.DoorLineDtmfCode = e.DoorLineDtmfCode;
              }, out var updatedCall);

            if (updatedCall == null)
            {
                return;
            }

            _callUpdatedSubject.OnNext(updatedCall);
        }

        private void OnCallStateChanged(CallStateChangedEvent e)
        {
            var callId = e.CallId.Id;
            Logger.Debug($"Call state of id {callId} changed to {e.CallState}");

            _callCache.Update(callId,
              oneHubCall =>
              {
                  oneHubCall.CallState = (OneHubCallState)e.CallState;
                  // The timestamp is overwritten on every state change, not only when the call
                  // connects.
                  oneHubCall.ConnectedTimestamp = TimeUtils.ConvertFromGrpcTimestamp(e.ConnectedTimestamp);
              }, out var updatedCall);

            if (updatedCall == null)
            {
                return;
            }

            _callUpdatedSubject.OnNext(updatedCall);
        }

        private void OnCallRecordingChanged(CallRecordingChangedEvent e)
        {
            var callId = e.CallId.Id;
            Logger.Debug($"Call recording of id {callId} changed");

            _callCache.Update(callId,
              oneHubCall =>
              {
                  oneHubCall.RecordBy = (OneHubRecordBy)e.RecordBy;
                  oneHubCall.IsRecordOwner = e.IsRecordOwner;
              }, out var updatedCall);

            if (updatedCall == null)
            {
                return;
            }

            _callUpdatedSubject.OnNext(updatedCall);
        }

        private void OnCallConferenceCreated(CallConferenceCreatedEvent e)
        {
            var callId = e.CallId.Id;
            Logger.Debug($"Conference call for call id {callId} created");

            _callCache.Update(callId,
              oneHubCall =>
              {
                  oneHubCall.ConferenceCallRoomId = e.ConferenceCallRoomId.Id;
                  oneHubCall.IsConferenceAdmin = e.IsConferenceAdmin;
              }, out var updatedCall);

            if (updatedCall == null)
            {
                return;
            }

            _callUpdatedSubject.OnNext(updatedCall);
        }

        private void OnCallMetadataChanged(CallMetadataChangedEvent e)
        {
            var callId = e.CallId.Id;
            Logger.Debug($"Call metadata of id {callId} changed");

            _callCache.Update(callId,
              oneHubCall =>
              {
                  // Each set is rebuilt from the event, and its values replace the cached ones
                  // rather than being merged with them.
                  oneHubCall.SipCallIds = e.SipCallIds.ToHashSet();
                  oneHubCall.ChannelNames = e.ChannelNames.ToHashSet();
                  oneHubCall.PhoneNames = e.PhoneNames.ToHashSet();
              }, out var updatedCall);

            if (updatedCall == null)
            {
                return;
            }

            _callUpdatedSubject.OnNext(updatedCall);
        }

        private void OnCallTranscriptionReferenceChanged(CallTranscriptionReferenceChangedEvent e)
        {
            var callId = e.CallId.Id;

            Logger.Debug($"Call transcription reference of id {callId} changed: {e.TranscriptionReference}");

            _callCache.Update(callId,
              oneHubCall =>
              {
                  oneHubCall.TranscriptionReference = e.TranscriptionReference;
              }, out var updatedCall);

            if (updatedCall == null)
            {
                return;
            }

            _callUpdatedSubject.OnNext(updatedCall);
            // The reference is published only after the cache update succeeds, so no reference is
            // sent for an unknown call. A null reference is sent as an empty string, so consumers
            // can rely on a non-null value.
            _callTranscriptionReferenceUpdatedSubject.OnNext(new CallTranscriptionReference()
            {
                CallId = callId,
                TranscriptionReference = updatedCall.TranscriptionReference ?? string.Empty
            });
        }

        private void OnCallBotOutputChanged(CallBotOutputChangedEvent e)
        {
            var callId = e.CallId.Id;

            _callCache.Update(callId,
              oneHubCall =>
              {
                  // The dictionary is replaced as a whole, so keys that are not in the event are
                  // dropped.
                  oneHubCall.BotOutput = e.BotOutput.ToDictionary();
              }, out var updatedCall);

            if (updatedCall == null)
            {
                return;
            }

            // This is logged after the update so that the merged result is what gets shown.
            Logger.Debug($"iQueue bot result change: {updatedCall.BotOutput.ToDebugString()}");

            _callUpdatedSubject.OnNext(updatedCall);
        }

        private void OnCallAcceptRequested(CallAcceptRequestedEvent e)
        {
            var callId = e.CallId.Id;
            Logger.Debug($"Call of id {callId} requested accept");

            // This event is never written to the cache, so it is published even for unknown calls.
            // A missing PhoneId becomes an empty string.
            _acceptCallRequestedSubject.OnNext(
              new OneHubAcceptCallRequested(e.CallId.Id, e.PhoneId?.Id ?? string.Empty, e.Context));
        }

        private void OnCallDataChanged(CallDataChangedEvent e)
        {
            var callId = e.CallId.Id;
            Logger.Debug($"Call data of id {callId} changed");
            _callCache.Update(callId,
              oneHubCall =>
              {
                  // The call data is replaced as a whole rather than merged.
                  oneHubCall.CallData = e.CallData.ToDictionary();
              },
              out var updatedCall);

            if (updatedCall == null)
            {
                return;
            }

            _callUpdatedSubject.OnNext(updatedCall);
        }

        private void OnCallDisconnected(CallDisconnectedEvent e)
        {
            var callId = e.CallId.Id;
            Logger.Debug($"Call of id {callId} disconnected");

            // The server may report a disconnect for a call this client never cached, such as one
            // created before the stream started. That case is only logged, and nothing is
            // published for it.
            if (!_callCache.TryRemoveCall(callId, out var call)
              || call == null)
            {
                Logger.Warn($"Call of id {callId} has disconnected but could not be removed");
                return;
            }

            // Other calls that still point at this one through ConsultationCallId are cleared
            // first, so no subscriber is left holding a link to a call that has gone.
            ClearStaleCallReferences(callId);

            // The state is set on the instance that was just removed, which is now outside the
            // cache. Subscribers therefore see a final Disconnected update, and no later cache
            // lookup returns it.
            call.CallState = OneHubCallState.Disconnected;
            _callUpdatedSubject.OnNext(call);
        }

        private void OnCallBackOnBusyStateChanged(CallBackOnBusyStateChangedEvent e)
        {
            var callId = e.CallId.Id;

            Logger.Debug($"Call of id {callId} call back on busy state changed to {e.CallBackOnBusyState}");
            // Callback-on-busy changes bypass the cache and are sent straight on, even if callId
            // is unknown.
            _callBackOnBusyRequestChangedSubject.OnNext(new OneHubCallBackOnBusyRequest(callId, (OneHubCallBackOnBusyState)e.CallBackOnBusyState));
        }

        /// <summary>
        /// Overwrites the cached fields from a full server snapshot. ConsultationCallId, forwarding
        /// details, door line data and BotOutput are not copied here, so an existing entry keeps
        /// its own values for those. Returns false when callId is not in the cache.
        /// </summary>
        private bool TryUpdateCall(string callId, Jalvotro.Onehub.Api.V1.Call.Call call, out OneHubCall? clone)
        {
            var hasCallBeenUpdated = _callCache.Update(callId,
              oneHubCall =>
              {
                  Logger.Debug($"Update call {callId}");

                  oneHubCall.CallState = (OneHubCallState)call.CallState;
                  oneHubCall.GroupId = call.GroupId.Id;
                  oneHubCall.ConnectedTimestamp = TimeUtils.ConvertFromGrpcTimestamp(call.ConnectedTimestamp);
                  oneHubCall.IsInternalCall = call.IsInternalCall;
                  oneHubCall.LocalParticipant = OneHubUtils.ConvertFromGrpcParticipant(call.LocalParticipant);
                  oneHubCall.RemoteParticipant = OneHubUtils.ConvertFromGrpcParticipant(call.RemoteParticipant);
                  oneHubCall.AvatarHash = call.AvatarHash;
                  oneHubCall.SipCallIds = call.SipCallIds.ToHashSet();
                  oneHubCall.ChannelNames = call.ChannelNames.ToHashSet();
                  oneHubCall.PhoneNames = call.PhoneNames.ToHashSet();
                  oneHubCall.CallData = call.CallData.ToDictionary();
              }, out clone);

            return hasCallBeenUpdated;
        }

        /// <summary>
        /// Builds a fresh entry from the server snapshot. The ForwardingDetails null checks make a
        /// call with no forwarding get the default ForwardType and null forwarder fields. Returns
        /// false if callId is already cached, and clone is then not published.
        /// </summary>
        private bool TryAddCall(string callId, Jalvotro.Onehub.Api.V1.Call.Call call, out OneHubCall? clone)
        {
            Logger.Debug($"Add call {callId}");
            var hasCallBeenAdded = _callCache.TryAddCall(new OneHubCall(callId, (OneHubCallState)call.CallState, (OneHubCallDirection)call.CallDirection)
            {
                ConsultationCallId = call.ConsultationCallId.Id,
                GroupId = call.GroupId.Id,
                ConnectedTimestamp = TimeUtils.ConvertFromGrpcTimestamp(call.ConnectedTimestamp),
                IsInternalCall = call.IsInternalCall,
                LocalParticipant = OneHubUtils.ConvertFromGrpcParticipant(call.LocalParticipant),
                RemoteParticipant = OneHubUtils.ConvertFromGrpcParticipant(call.RemoteParticipant),
                AvatarHash = call.AvatarHash,
                ForwardType = (OneHubForwardType)(call.ForwardingDetails?.ForwardType ?? default),
                ForwarderName = call.ForwardingDetails?.ForwarderName,
                ForwarderNumber = call.ForwardingDetails?.ForwarderNumber,
                DoorLineCamUrl = call.DoorLineCamUrl,
                DoorLineDtmfCode = call.DoorLineDtmfCode,
                SipCallIds = call.SipCallIds.ToHashSet(),
                ChannelNames = call.ChannelNames.ToHashSet(),
                PhoneNames = call.PhoneNames.ToHashSet(),
                CallData = call.CallData.ToDictionary(),
                BotOutput = call.BotOutput.ToDictionary()
            }, out clone);

            return hasCallBeenAdded;
        }

        /// <summary>
        /// Any calls that reference the provided call id, e.g. by way of the consultation call id, will get the reference removed
        /// and the updated call emitted on the call updated subject.
        /// </summary>
        /// <param name="callId"></param>
        private void ClearStaleCallReferences(string callId)
        {
            // The matches are listed before any Update runs. This keeps the loop from walking the
            // cache while it is being changed, as long as GetCalls returns a snapshot. An empty
            // result publishes nothing.
            var calls = _callCache.GetCalls().Where(otherCall => otherCall.ConsultationCallId == callId);
            foreach (var call in calls)
            {
                _callCache.Update(call.Id, oneHubCall =>
                {
                    oneHubCall.ConsultationCallId = string.Empty;
                }, out var clone);

                // A call may be removed between the query and the Update, for example by another
                // event. It is then skipped and not published.
                if (clone == null)
                {
                    continue;
                }

                _callUpdatedSubject.OnNext(clone);
            }
        }
    }
}
