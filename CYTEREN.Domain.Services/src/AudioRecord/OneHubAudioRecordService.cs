/*
 * Wraps the remote audio-record gRPC client. It queries pages of records, deletes a record,
 * downloads a record file into a temporary WAV file and, once activated, reads a server event
 * stream and republishes created and deleted events through two observables. Records from queries
 * and from created events get the same treatment: caller, callee and call-back numbers go through
 * the phone-number converter, and a display string and call-back flag are derived from them.
 * Queries and deletes go through the base class's ExecuteWithRetryAsync, while the download calls
 * the client directly. Failures are logged and become an empty list, null or nothing; only a null
 * or empty id throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Jalvotro.Onehub.Api.V1.Audiorecord;
using Jalvotro.Onehub.Api.V1.Types;
using Grpc.Core;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using CYTEREN.Domain.Services.AudioRecord.Models;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Me.Extensions;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.AudioRecord
{
    /// <inheritdoc cref="IOneHubAudioRecordService" />
    public class OneHubAudioRecordService : OneHubService<Jalvotro.Onehub.Api.V1.Audiorecord.AudioRecordService.AudioRecordServiceClient>, IOneHubAudioRecordService
    {
        private readonly IOneHubMeService _oneHubMeService;
        private readonly IPhoneNumberConverterService _phoneNumberConverterService;
        /// <summary>
        /// Each subject replays just its last value, so a subscriber that arrives late still
        /// receives the most recent created record or deleted id.
        /// </summary>
        private readonly ReplaySubject<OneHubAudioRecord> _audioRecordCreatedSubject;
        private readonly ReplaySubject<string> _audioRecordDeletedSubject;

        /// <inheritdoc />
        public OneHubAudioRecordService(
            IOneHubConnectionService? oneHubConnectionService = null,
            IOneHubMeService? oneHubMeService = null,
            IPhoneNumberConverterService? phoneNumberConverterService = null)
            : base(oneHubConnectionService)
        {
            _oneHubMeService = oneHubMeService.EnsureService();
            _phoneNumberConverterService = phoneNumberConverterService.EnsureService();
            _audioRecordCreatedSubject = new ReplaySubject<OneHubAudioRecord>(1);
            _audioRecordDeletedSubject = new ReplaySubject<string>(1);
        }

        /// <inheritdoc />
        public IObservable<OneHubAudioRecord> AudioRecordCreated => _audioRecordCreatedSubject.AsObservable();

        /// <inheritdoc />
        public IObservable<string> AudioRecordDeleted => _audioRecordDeletedSubject.AsObservable();

        /// <inheritdoc />
        public async Task<List<OneHubAudioRecord>> GetAudioRecordsAsync(DateTime filterFrom, DateTime filterUntil, OneHubAudioRecordOrderBy orderBy, OneHubOrderDirection orderDirection, int limit, int offset)
        {
            var audioRecords = new List<OneHubAudioRecord>();

            // The permission is checked before any network call; without it the method returns an
            // empty list instead of throwing.
            if (!_oneHubMeService.IsCallTransferPermissionGranted())
            {
                Logger.Warn("Cannot get audio records, call transfer (or deprecated redirection) permission not granted.");
                return audioRecords;
            }

            try
            {
                // Local dates are converted to UTC first because protobuf's Timestamp.FromDateTime
                // accepts only UTC DateTime values. The two enum casts rely on the local enums
                // having the same numeric values as the protocol ones.
                var request = new GetAudioRecordsRequest
                {
                    FilterFrom = Timestamp.FromDateTime(filterFrom.ToUniversalTime()),
                    FilterUntil = Timestamp.FromDateTime(filterUntil.ToUniversalTime()),
                    OrderBy = (AudioRecordOrderBy)orderBy,
                    OrderDirection = (OrderDirection)orderDirection,
                    Limit = limit,
                    Offset = offset,
                };

                var audioRecordResponse = await ExecuteWithRetryAsync(async (service, cancelToken) => await service.GetAudioRecordsAsync(request, null, null, cancelToken).ResponseAsync);
                if (audioRecordResponse != null && audioRecordResponse.AudioRecords.Count > 0)
                {
                    audioRecords.AddRange(audioRecordResponse.AudioRecords.Select(audioRecord =>
                    {
                        // The call-back number goes through the same stripping as caller and
                        // callee, so the comparison below uses numbers in the same form.
                        var callerNumber = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(audioRecord.CallerInfo, PhoneNumberSource.IsUciCallList);
                        var calleeNumber = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(audioRecord.CalleeInfo, PhoneNumberSource.IsUciCallList);
                        var callBackNumber = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(audioRecord.CallBackNumber, PhoneNumberSource.IsUciCallList);

                        // The text shown for a record is "caller / callee", for example "123 /
                        // 456".
                        var displayInfo = $"{callerNumber} / {calleeNumber}";
                        // The flag is true only when the call-back number matches neither party.
                        // For example, caller "123", callee "456" and call-back "789" give true,
                        // while call-back "123" gives false.
                        var isCallBack = callerNumber != callBackNumber && calleeNumber != callBackNumber;

                        return new OneHubAudioRecord(audioRecord, displayInfo, callBackNumber, isCallBack);
                    }));
                }
                else
                {
                    Logger.Debug("No audio records returned");
                }
            }
            catch (Exception e)
            {
                // Any failure, gRPC errors included, is logged and not rethrown, so callers cannot
                // tell a failed query from an empty result.
                Logger.Error(e);
            }

            return audioRecords;
        }

        /// <inheritdoc />
        public async Task DeleteAudioRecordAsync(string audioRecordId)
        {
            // This is the only failure in the method that reaches the caller; it is raised before
            // any request is built.
            if (string.IsNullOrEmpty(audioRecordId))
            {
                throw new ArgumentNullException(nameof(audioRecordId));
            }

            try
            {
                var request = new DeleteAudioRecordRequest
                {
                    AudioRecordId = new AudioRecordId
                    {
                        Id = audioRecordId
                    }
                };

                // The response is discarded; listeners learn of the removal from the deleted event
                // stream instead.
                await ExecuteWithRetryAsync(async (service, cancelToken) => await service.DeleteAudioRecordAsync(request, null, null, cancelToken).ResponseAsync);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <inheritdoc />
        public async Task<string?> DownloadAudioRecordFileAsync(string audioRecordId)
        {
            if (string.IsNullOrEmpty(audioRecordId))
            {
                throw new ArgumentNullException(nameof(audioRecordId));
            }

            try
            {
                var audioRecordChunks = new List<byte[]>();
                // This server-streaming call goes straight to Service, not through
                // ExecuteWithRetryAsync, so a failed download is not retried. The using statement
                // disposes the call when the try block ends.
                using var downloadStream = Service.DownloadAudioRecordFile(new DownloadAudioRecordRequest
                {
                    AudioRecordId = new AudioRecordId
                    {
                        Id = audioRecordId
                    }
                });

                // Every chunk is kept in memory until the stream ends, so nothing is written to
                // disk for a download that fails partway.
                await foreach (var chunk in downloadStream.ResponseStream.ReadAllAsync())
                {
                    audioRecordChunks.Add(chunk.FileChunk.Data.ToByteArray());
                }

                // Write to temporary file
                var audioRecordFilePath = Path.Combine(Path.GetTempPath(), $"audio_record_{Path.GetRandomFileName()}.wav");
                // Because of await using, the file is flushed and closed before the returned task
                // completes, so the caller can open the path right away.
                await using var fileStream = new FileStream(audioRecordFilePath, FileMode.Create, FileAccess.Write);
                foreach (var chunk in audioRecordChunks)
                {
                    await fileStream.WriteAsync(chunk);
                }

                return audioRecordFilePath;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <inheritdoc />
        protected override async Task ActivateServiceAsync()
        {
            // Base activation runs first; after that, the event subscription is handed to the base
            // class's SubscribeEvents, which supplies the client and a cancellation token.
            await base.ActivateServiceAsync();

            SubscribeEvents(async (service, cancellationToken) =>
            {
                // The token passed here and to ReadAllAsync ends the stream and the loop when the
                // subscription is cancelled.
                using var stream = service.SubscribeAudioRecordEvents(new Empty(), cancellationToken: cancellationToken);

                await foreach (var audioRecordEvent in stream.ResponseStream.ReadAllAsync(cancellationToken))
                {
                    // Event kinds other than created and deleted are skipped silently.
                    switch (audioRecordEvent.AudioRecordEventsCase)
                    {
                        case AudioRecordEventResponse.AudioRecordEventsOneofCase.AudioRecordCreated:
                            OnAudioRecordCreated(audioRecordEvent.AudioRecordCreated);
                            break;
                        case AudioRecordEventResponse.AudioRecordEventsOneofCase.AudioRecordDeleted:
                            OnAudioRecordDeleted(audioRecordEvent.AudioRecordDeleted);
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Builds the same display text and call-back flag as the query path, then pushes the
        /// result to subscribers such as AudioRecordService.
        /// </summary>
        private void OnAudioRecordCreated(AudioRecordCreatedEvent e)
        {
            var audioRecord = e.AudioRecord;

            Logger.Debug($"Audio record of id {audioRecord.AudioRecordId.Id} created");

            var callerNumber = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(audioRecord.CallerInfo, PhoneNumberSource.IsUciCallList);
            var calleeNumber = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(audioRecord.CalleeInfo, PhoneNumberSource.IsUciCallList);
            var callBackNumber = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(audioRecord.CallBackNumber, PhoneNumberSource.IsUciCallList);

            var displayInfo = $"{callerNumber} / {calleeNumber}";
            var isCallBack = callerNumber != callBackNumber && calleeNumber != callBackNumber;

            _audioRecordCreatedSubject.OnNext(new OneHubAudioRecord(audioRecord, displayInfo, callBackNumber, isCallBack));
        }

        private void OnAudioRecordDeleted(AudioRecordDeletedEvent e)
        {
            // Subscribers receive only the id, since that is all a deletion needs.
            var audioRecordId = e.AudioRecordId.Id;

            Logger.Debug($"Audio record of id {audioRecordId} deleted");

            _audioRecordDeletedSubject.OnNext(audioRecordId);
        }

        /// <summary>
        /// Strips the three numbers, builds the "caller / callee" text and the call-back flag, and
        /// wraps them together with the raw record.
        /// </summary>
        private OneHubAudioRecord ConvertAudioRecord(Jalvotro.Onehub.Api.V1.Audiorecord.AudioRecord audioRecord)
        {
            var callerNumber = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(audioRecord.CallerInfo, PhoneNumberSource.IsUciCallList);
            var calleeNumber = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(audioRecord.CalleeInfo, PhoneNumberSource.IsUciCallList);
            var callBackNumber = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(audioRecord.CallBackNumber, PhoneNumberSource.IsUciCallList);

            var displayInfo = $"{callerNumber} / {calleeNumber}";
            var isCallBack = callerNumber != callBackNumber && calleeNumber != callBackNumber;
            return new OneHubAudioRecord(audioRecord, displayInfo, callBackNumber, isCallBack);
        }
    }
}
