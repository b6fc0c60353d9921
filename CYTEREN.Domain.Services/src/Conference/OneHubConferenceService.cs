/*
 * Wraps a gRPC conference client so callers can list, create, update, start and delete conferences
 * and receive conference events pushed by the server. Each operation first checks the client held
 * by the base class (Service), and if it is null the operation logs and returns without contacting
 * the server. Requests are built from domain models by casting enums to the wire enums and
 * converting times to UTC timestamps. They are then sent through the base class's
 * ExecuteWithRetryAsync. Activation subscribes to a server stream of conference events and pushes
 * each message into a subject that is exposed as Events.
 */
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalvotro.Onehub.Api.V1.Conference;
using Jalvotro.Onehub.Api.V1.Types;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Conference.Models;
using CYTEREN.Domain.Utils;
using System.Reactive.Subjects;
using System.Reactive.Linq;

namespace CYTEREN.Domain.Services.Conference
{
    public class OneHubConferenceService : OneHubService<ConferenceService.ConferenceServiceClient>, IOneHubConferenceService
    {
        /// <summary>
        /// Used only to check the "conference" permission before listing conferences.
        /// </summary>
        private readonly CYTEREN.Domain.Services.Me.IOneHubMeService _oneHubMeService;
        /// <summary>
        /// Written by the stream reader in ActivateServiceAsync and read through Events. A plain
        /// Subject does not replay, so an observer sees only the events that arrive after it
        /// subscribes.
        /// </summary>
        private readonly Subject<ConferenceEventResponse> _eventSubject;

        public OneHubConferenceService(
            CYTEREN.Domain.Services.Connection.IOneHubConnectionService? oneHubConnectionService = null,
            CYTEREN.Domain.Services.Me.IOneHubMeService? oneHubMeService = null) : base(oneHubConnectionService)
        {
            // Falls back to the Splat service locator when no instance is passed in.
            _oneHubMeService = oneHubMeService ?? Splat.Locator.Current.GetService<CYTEREN.Domain.Services.Me.IOneHubMeService>()!;
            _eventSubject = new Subject<ConferenceEventResponse>();
        }

        /// <summary>
        /// AsObservable hides the Subject, so consumers cannot push events into it or complete it.
        /// </summary>
        public IObservable<ConferenceEventResponse> Events => _eventSubject.AsObservable();

        /// <summary>
        /// Returns an empty list if the client is missing, the permission is not granted, the
        /// server returns nothing, or any exception is thrown. This method therefore does not
        /// throw, and an empty result does not tell failure apart from no conferences. Offset and
        /// limit are passed unchanged for paging.
        /// </summary>
        public async Task<List<OneHubConference>> GetConferencesAsync(
            int offset,
            OneHubConferenceOrderBy orderBy,
            OneHubOrderDirection orderDirection,
            int limit)
        {
            var conferences = new List<OneHubConference>();

            if (Service == null)
            {
                Logger.Debug("Conference service is not available yet.");
                return conferences;
            }
            if (!_oneHubMeService.IsPermissionGranted("conference"))
            {
                Logger.Debug("Don't cache conferences, permission conference not granted.");
                return conferences;
            }

            try
            {
                Logger.Trace("Try get conferences");
                // The enum casts map by numeric value, so each domain enum member must have the
                // same number as its wire counterpart.
                var request = new GetConferencesRequest
                {
                    OrderBy = (ConferenceOrderBy)orderBy,
                    OrderDirection = (OrderDirection)orderDirection,
                    Offset = offset,
                    Limit = limit
                };
                var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                {
                    return await service.GetConferencesAsync(request, cancellationToken: cancelToken);
                });

                // The retry helper's result is checked for null as well as for an empty list.
                if (response is null || response.Conferences.Count <= 0)
                {
                    Logger.Debug("No conferences returned");
                    return conferences;
                }

                // Each wire conference is wrapped in a domain OneHubConference, in server order.
                conferences.AddRange(response.Conferences.Select((Jalvotro.Onehub.Api.V1.Types.Conference conference) =>
                {
                    return new OneHubConference(conference);
                }));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return conferences;
        }

        /// <summary>
        /// Creates a conference.
        /// </summary>
        /// <param name="name">The name of the conference</param>
        /// <param name="startTime">The start time of the conference</param>
        /// <param name="recurrence">The recurrence of the conference</param>
        /// <param name="participants">List of participants which have to join the conference</param>
        public async Task CreateConferenceAsync(string name, DateTime startTime, OneHubRecurrence recurrence, List<OneHubConferenceParticipant> participants)
        {
            if (Service == null)
            {
                Logger.Debug("Conference service is not available yet.");
                return;
            }
            // Validation runs after the Service check, so invalid arguments pass silently while no
            // client exists. Create has no try/catch, so these exceptions and RPC failures reach
            // the caller.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }
            // At least one participant is required. An empty list is reported as
            // ArgumentNullException rather than ArgumentException.
            if (participants.Count == 0)
            {
                throw new ArgumentNullException(nameof(participants));
            }

            var request = new CreateConferenceRequest
            {
                Name = name,
                StartTime = Timestamp.FromDateTime(startTime.ToUniversalTime()),
                Recurrence = (Recurrence)recurrence,
            };
            request.ConferenceParticipants.AddRange(participants.Select(OneHubUtils.ConvertToGrpcConferenceParticipant));
            await ExecuteWithRetryAsync(async (service, cancelToken) =>
            {
                return await service.CreateConferenceAsync(request, cancellationToken: cancelToken);
            });
        }

        /// <summary>
        /// Updates a conference.
        /// </summary>
        public async Task UpdateConferenceAsync(string conferenceId, string name, DateTime startTime, OneHubRecurrence recurrence, List<OneHubConferenceParticipant> participants)
        {
            if (Service == null)
            {
                Logger.Debug("Conference service is not available yet.");
                return;
            }
            // Only null is rejected here, so an empty id or name passes, unlike in
            // CreateConferenceAsync. Errors propagate to the caller.
            if (conferenceId == null)
            {
                throw new ArgumentNullException(nameof(conferenceId));
            }
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (participants.Count == 0)
            {
                throw new ArgumentNullException(nameof(participants));
            }

            var request = new UpdateConferenceRequest
            {
                ConferenceId = new ConferenceId { Id = conferenceId },
                Name = name,
                StartTime = Timestamp.FromDateTime(startTime.ToUniversalTime()),
                Recurrence = (Recurrence)recurrence,
            };
            request.ConferenceParticipants.AddRange(participants.Select(OneHubUtils.ConvertToGrpcConferenceParticipant));
            await ExecuteWithRetryAsync(async (service, cancelToken) =>
            {
                return await service.UpdateConferenceAsync(request, cancellationToken: cancelToken);
            });
        }

        /// <summary>
        /// Start a conference
        /// </summary>
        /// <param name="conferenceId">The unique id of the conference</param>
        /// <param name="phoneId">The unique id of the phone, <see cref="OneHubPhone"/></param>
        public async Task StartConferenceAsync(string conferenceId, string phoneId)
        {
            if (Service == null)
            {
                Logger.Debug("Conference service is not available yet.");
                return;
            }
            if (string.IsNullOrEmpty(conferenceId))
            {
                throw new ArgumentNullException(nameof(conferenceId));
            }

            // Unlike Create and Update, failures here are logged and swallowed, so the caller
            // cannot tell whether the conference started.
            try
            {
                var request = new StartConferenceRequest
                {
                    ConferenceId = new Jalvotro.Onehub.Api.V1.Types.ConferenceId { Id = conferenceId },
                };
                // The phone is optional. When phoneId is empty, PhoneId stays unset on the
                // request.
                if (!string.IsNullOrEmpty(phoneId))
                {
                    request.PhoneId = new PhoneId { Id = phoneId };
                }

                await ExecuteWithRetryAsync(async (service, cancelToken) =>
                {
                    return await service.StartConferenceAsync(request, cancellationToken: cancelToken);
                });
            }
            catch(Exception e) 
            {
                Logger.Error(e);
            }
        }

        public async Task DeleteConferenceAsync(string conferenceId)
        {
            if (Service == null)
            {
                Logger.Debug("Conference service is not available yet.");
                return;
            }
            if (string.IsNullOrEmpty(conferenceId))
            {
                throw new ArgumentNullException(nameof(conferenceId));
            }

            // Failures are logged and swallowed, as in StartConferenceAsync. The argument check
            // above still throws, because it runs before this block.
            try
            {
                var request = new DeleteConferenceRequest
                {
                    ConferenceId = new Jalvotro.Onehub.Api.V1.Types.ConferenceId { Id = conferenceId },
                };

                await ExecuteWithRetryAsync(async (service, cancelToken) =>
                {
                    return await service.DeleteConferenceAsync(request, cancellationToken: cancelToken);
                });
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// The base activation runs first so its client setup is in place. The event loop is then
        /// handed to SubscribeEvents, which supplies the client and a cancellation token.
        /// </summary>
        protected override async Task ActivateServiceAsync()
        {
            await base.ActivateServiceAsync();

            SubscribeEvents(async (service, cancellationToken) =>
            {
                // The using block disposes the streaming call when the loop ends, whether the
                // server closes the stream, the token is cancelled or an error is thrown.
                using (var stream = service.SubscribeConferenceEvents(new Empty(), cancellationToken: cancellationToken))
                {
                    await foreach (var response in stream.ResponseStream.ReadAllAsync(cancellationToken))
                    {
                        // OnNext runs observers synchronously on the reading task, so a slow
                        // observer delays reading of the next event.
                        _eventSubject.OnNext(response);
                    }
                }
            });
        }
    }
}
