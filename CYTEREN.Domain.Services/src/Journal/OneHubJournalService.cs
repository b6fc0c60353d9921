/*
 * Reads and changes a call journal over a gRPC client and pushes journal changes to subscribers as
 * observables. Queries check the "calllist" permission first, build a filtered and paged request,
 * send it through the base class's ExecuteWithRetryAsync, and convert each returned entry with
 * OneHubUtils before the local and remote numbers go through the phone number converter. The
 * delete, comment and called-back methods each send one request and log failures instead of
 * throwing them. Once ActivateServiceAsync has run, a server event stream feeds four replay
 * subjects, one per event kind, and the observable properties expose them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Jalvotro.Onehub.Api.V1.Journal;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Journal.Models;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Journal
{
    /// <summary>
    /// Talks to the server through the JournalServiceClient type argument of the base class, which
    /// also supplies Logger, ExecuteWithRetryAsync and SubscribeEvents.
    /// </summary>
    public class OneHubJournalService : OneHubService<JournalService.JournalServiceClient>, IOneHubJournalService
    {
        /// <summary>
        /// Used here only for the "calllist" permission check in GetJournalAsync.
        /// </summary>
        private readonly IOneHubMeService _oneHubMeService;

        /// <summary>
        /// Applied to both participant numbers of every entry, in queries and in created events
        /// alike, always with the IsUciCallList source.
        /// </summary>
        private readonly IPhoneNumberConverterService _phoneNumberConverterService;
        /// <summary>
        /// Each subject has a buffer of one, so a subscriber that attaches late still receives the
        /// most recent event of that kind, even if it arrived long before.
        /// </summary>
        private readonly ReplaySubject<OneHubJournalEntry> _journalEntryCreatedSubject;
        private readonly ReplaySubject<OneHubJournalComment> _journalEntryCommentUpdatedSubject;
        private readonly ReplaySubject<OneHubJournalCalledBack> _journalEntryCalledBackUpdatedSubject;
        private readonly ReplaySubject<string> _journalEntryDeletedSubject;

        /// <summary>
        /// Only the handler of created events writes this field, and it holds the id of the last
        /// accepted entry; only back-to-back repeats are dropped, so the sequence A, A passes A
        /// once, while A, B, A passes all three.
        /// </summary>
        private string _lastProcessedJournalEntryCreatedId;

        public OneHubJournalService(
            IOneHubConnectionService oneHubConnectionService = null,
            IOneHubMeService oneHubMeService = null,
            IPhoneNumberConverterService phoneNumberConverterService = null) : base(oneHubConnectionService)
        {
            // The constructor parameters default to null, and each one is passed through
            // EnsureService instead of being stored directly.
            _oneHubMeService = ValidateUtils.EnsureService(oneHubMeService);

            _phoneNumberConverterService = ValidateUtils.EnsureService(phoneNumberConverterService);

            _journalEntryCreatedSubject = new ReplaySubject<OneHubJournalEntry>(1);
            _journalEntryCommentUpdatedSubject = new ReplaySubject<OneHubJournalComment>(1);
            _journalEntryCalledBackUpdatedSubject = new ReplaySubject<OneHubJournalCalledBack>(1);
            _journalEntryDeletedSubject = new ReplaySubject<string>(1);
        }

        /// <summary>
        /// AsObservable hides the subject, so consumers can subscribe but cannot push values into
        /// it.
        /// </summary>
        public IObservable<OneHubJournalEntry> JournalEntryCreated => _journalEntryCreatedSubject.AsObservable();

        public IObservable<OneHubJournalComment>
            JournalEntryCommentUpdated => _journalEntryCommentUpdatedSubject.AsObservable();

        public IObservable<OneHubJournalCalledBack> JournalEntryCalledBackUpdated => _journalEntryCalledBackUpdatedSubject.AsObservable();
        public IObservable<string> JournalEntryDeleted => _journalEntryDeletedSubject.AsObservable();

        public async Task<List<OneHubJournalEntry>> GetJournalAsync(
            DateTime filterFrom,
            DateTime filterUntil,
            OneHubCallDirection callDirection,
            OneHubJournalEntryAnswerType entryAnswerType,
            string searchTerm,
            OneHubJournalOrderBy orderBy,
            OneHubOrderDirection orderDirection,
            string groupId,
            int limit,
            int offset)
        {
            var journalEntries = new List<OneHubJournalEntry>();
            // The permission check runs before any request is built, and a denied caller gets an
            // empty list, not null.
            if (!_oneHubMeService.IsPermissionGranted("calllist"))
            {
                Logger.Debug("Cannot get journal, permission calllist not granted.");
                return journalEntries;
            }

            try
            {
                // The enum casts convert by numeric value, so each local enum must keep the same
                // numbers as its protobuf counterpart. Timestamp.FromDateTime accepts only UTC
                // values, which is why both bounds go through ToUniversalTime; a value of
                // unspecified kind is treated as local time there.
                var request = new GetJournalRequest()
                {
                    JournalFilter = new JournalFilter()
                    {
                        CallDirectionFilter = (Jalvotro.Onehub.Api.V1.Types.CallDirection)callDirection,
                        AnswerTypeFilter = (AnswerType)entryAnswerType,
                        FilterFrom = Timestamp.FromDateTime(filterFrom.ToUniversalTime()),
                        FilterUntil = Timestamp.FromDateTime(filterUntil.ToUniversalTime())
                    },
                    JournalEntryOrderBy = (JournalEntryOrderBy)orderBy,
                    OrderDirection = (Jalvotro.Onehub.Api.V1.Types.OrderDirection)orderDirection,
                    Limit = limit,
                    Offset = offset
                };

                // Protobuf string fields reject null, so the search term and group id are set only
                // when present, and otherwise the filter fields stay unset.
                if (!string.IsNullOrEmpty(searchTerm))
                {
                    request.JournalFilter.SearchTerm = searchTerm;
                }

                if (!string.IsNullOrEmpty(groupId))
                {
                    request.JournalFilter.GroupId = new Jalvotro.Onehub.Api.V1.Types.GroupId { Id = groupId };
                }

                // The retry wrapper passes its own cancellation token into each attempt, so the
                // request object built above is reused on every retry.
                var response = await ExecuteWithRetryAsync(
                    (service, cancelToken) => service.GetJournalAsync(request, cancellationToken: cancelToken).ResponseAsync);

                // This property pattern matches both a null response and one with zero entries,
                // and in either case the empty list is returned.
                if (response is not { JournalEntries.Count: > 0 })
                {
                    Logger.Debug("No journal returned");
                    return journalEntries;
                }

                // Select is lazy, but AddRange enumerates it at once inside the try block, so an
                // exception from conversion or number stripping reaches the catch below.
                journalEntries.AddRange(response.JournalEntries.Select(journalEntry =>
                {
                    var journalEntryOut = OneHubUtils.ConvertFromGrpcJournalEntry(journalEntry);

                    journalEntryOut.LocalParticipant.Number =
                        _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
                            journalEntryOut.LocalParticipant.Number, source: PhoneNumberSource.IsUciCallList);

                    journalEntryOut.RemoteParticipant.Number =
                        _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
                            journalEntryOut.RemoteParticipant.Number, source: PhoneNumberSource.IsUciCallList);

                    return journalEntryOut;
                }));
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so callers cannot tell a failed query
                // from an empty journal.
                Logger.Error(e);
            }

            return journalEntries;
        }

        public async Task DeleteJournalEntryAsync(string id)
        {
            // Validation sits outside the try block, so anything it throws goes to the caller,
            // while network failures are only logged.
            ValidateUtils.EnsureNotNullOrEmpty(id, nameof(id));

            try
            {
                var request = new DeleteJournalEntryRequest { JournalEntryId = new JournalEntryId { Id = id } };
                await ExecuteWithRetryAsync(
                    (service, cancelToken) => service.DeleteJournalEntryAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// An empty comment is rejected here; removing a comment goes through
        /// ClearJournalEntryCommentAsync instead.
        /// </summary>
        public async Task EditJournalEntryCommentAsync(string id, string comment)
        {
            ValidateUtils.EnsureNotNullOrEmpty(id, nameof(id));
            ValidateUtils.EnsureNotNullOrEmpty(comment, nameof(comment));

            try
            {
                var request = new SetCommentRequest { JournalEntryId = new JournalEntryId { Id = id }, Comment = comment };
                await ExecuteWithRetryAsync(
                    (service, cancelToken) => service.SetJournalEntryCommentAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        public async Task ClearJournalEntryCommentAsync(string id)
        {
            ValidateUtils.EnsureNotNullOrEmpty(id, nameof(id));

            try
            {
                var request = new ClearCommentRequest { JournalEntryId = new JournalEntryId { Id = id } };
                await ExecuteWithRetryAsync(
                    (service, cancelToken) => service.ClearJournalEntryCommentAsync(request, cancellationToken: cancelToken)
                        .ResponseAsync);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Despite the name, this sends the given calledBack value as is and does not flip the
        /// stored state.
        /// </summary>
        public async Task ToggleJournalEntryCalledBackAsync(string id, bool calledBack)
        {
            ValidateUtils.EnsureNotNullOrEmpty(id, nameof(id));

            try
            {
                var request = new SetCalledBackRequest { JournalEntryId = new JournalEntryId { Id = id }, CalledBack = calledBack };
                await ExecuteWithRetryAsync(
                    (service, cancelToken) => service.SetJournalEntryCalledBackAsync(request, cancellationToken: cancelToken).ResponseAsync);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// The base activation is awaited before the event subscription is registered; the delegate
        /// receives a client and a cancellation token from SubscribeEvents.
        /// </summary>
        protected override async Task ActivateServiceAsync()
        {
            await base.ActivateServiceAsync();

            SubscribeEvents(async (service, cancellationToken) =>
            {
                // The using declaration disposes the streaming call when the delegate exits,
                // whether the stream ends, is cancelled or throws.
                using var stream = service.SubscribeJournalEvents(new Empty(), cancellationToken: cancellationToken);

                await foreach (var res in stream.ResponseStream.ReadAllAsync(cancellationToken))
                {
                    // The switch has no default branch, so any other event case, including an
                    // empty one, is skipped without logging.
                    switch (res.JournalEventCase)
                    {
                        case JournalEventResponse.JournalEventOneofCase.JournalEntryCreated:
                            OnJournalEntryCreated(res.JournalEntryCreated);
                            break;
                        case JournalEventResponse.JournalEventOneofCase.JournalEntryCommentUpdated:
                            OnJournalEntryCommentUpdated(res.JournalEntryCommentUpdated);
                            break;
                        case JournalEventResponse.JournalEventOneofCase.JournalEntryCalledBackChanged:
                            OnJournalEntryCalledBackChanged(res.JournalEntryCalledBackChanged);
                            break;
                        case JournalEventResponse.JournalEventOneofCase.JournalEntryDeleted:
                            OnJournalEntryDeleted(res.JournalEntryDeleted);
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Converts a created entry the same way GetJournalAsync does and publishes it, unless its
        /// id equals the one accepted just before.
        /// </summary>
        private void OnJournalEntryCreated(JournalEntryCreatedEvent e)
        {
            var entryId = e.JournalEntry.JournalEntryId.Id;
            if (entryId == _lastProcessedJournalEntryCreatedId)
            {
                Logger.Warn($"Duplicate journal entry created event {entryId} ignored.");
                return;
            }

            // The id is recorded before conversion, so if conversion throws, a resend of the same
            // event is dropped as a duplicate.
            _lastProcessedJournalEntryCreatedId = entryId;
            var journalEntry = e.JournalEntry;
            Logger.Debug($"Journal entry of id {journalEntry.JournalEntryId.Id} created");

            var journalEntryOut = OneHubUtils.ConvertFromGrpcJournalEntry(journalEntry);

            journalEntryOut.LocalParticipant.Number = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
                journalEntryOut.LocalParticipant.Number, source: PhoneNumberSource.IsUciCallList);

            journalEntryOut.RemoteParticipant.Number = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
                journalEntryOut.RemoteParticipant.Number, source: PhoneNumberSource.IsUciCallList);

            _journalEntryCreatedSubject.OnNext(journalEntryOut);
        }

        /// <summary>
        /// An event with an empty id is dropped silently; one whose comment message is absent,
        /// which protobuf exposes as null, is dropped with a warning.
        /// </summary>
        private void OnJournalEntryCommentUpdated(JournalEntryCommentUpdatedEvent e)
        {
            var id = e.JournalEntryId.Id;
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            Logger.Debug($"Journal entry comment of id {id} updated");

            if (e.Comment == null)
            {
                Logger.Warn($"Journal entry comment for id {id} is null");
                return;
            }

            _journalEntryCommentUpdatedSubject.OnNext(OneHubUtils.ConvertFromGrpcJournalComment(id, e.Comment));
        }

        /// <summary>
        /// Uses the same two guards as the comment handler: silent return on an empty id, warning
        /// and return when the CalledBack message is absent.
        /// </summary>
        private void OnJournalEntryCalledBackChanged(JournalEntryCalledBackChangedEvent e)
        {
            var id = e.JournalEntryId.Id;
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            Logger.Debug($"Journal entry called back of id {id} updated");

            if (e.CalledBack == null)
            {
                Logger.Warn($"Journal entry 'called back' status for id {id} is null");
                return;
            }

            _journalEntryCalledBackUpdatedSubject.OnNext(OneHubUtils.ConvertFromJournalCallBack(id, e.CalledBack));
        }

        /// <summary>
        /// Only the id is published; subscribers must find and remove the matching entry
        /// themselves.
        /// </summary>
        private void OnJournalEntryDeleted(JournalEntryDeletedEvent e)
        {
            var id = e.JournalEntryId.Id;
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            Logger.Debug($"Journal entry with id {id} deleted");

            _journalEntryDeletedSubject.OnNext(id);
        }

        /// <summary>
        /// Runs the same conversion and number stripping as the query and the created-event
        /// handler: convert the gRPC entry, then strip the own country code from the local and
        /// remote numbers.
        /// </summary>
        private OneHubJournalEntry createJournalEntry(JournalEntry journalEntry)
        {
            var journalEntryOut = OneHubUtils.ConvertFromGrpcJournalEntry(journalEntry);

            journalEntryOut.LocalParticipant.Number = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
                journalEntryOut.LocalParticipant.Number, source: PhoneNumberSource.IsUciCallList);

            journalEntryOut.RemoteParticipant.Number = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
                journalEntryOut.RemoteParticipant.Number, source: PhoneNumberSource.IsUciCallList);

            return journalEntryOut;
        }
    }
}
