/*
 * Keeps a local list of audio records in step with the server. Pages are fetched through the
 * remote audio-record service using the current filter and the base class's offset. Created and
 * deleted events pushed by that service are handed to the base class's Enqueue as list inserts and
 * removals. The two event subscriptions are made in the constructor and released on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using Splat;
using CYTEREN.Domain.Services.AudioRecord.Models;
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.AudioRecord
{
    /// <inheritdoc cref="IAudioRecordService" />
    public class AudioRecordService : ListService<OneHubAudioRecord, AudioRecordFilter>, IAudioRecordService
    {
        private readonly IOneHubAudioRecordService _oneHubAudioRecordService;
        private bool _disposed;
        private readonly IDisposable _cleanUp;

        /// <inheritdoc />
        public IEnumerable<OneHubAudioRecord> Items => List.Items;

        /// <inheritdoc />
        protected override AudioRecordFilter DefaultFilter { get; }

        /// <inheritdoc />
        protected override string Permission => "call_recording";

        /// <inheritdoc />
        public AudioRecordService(IOneHubAudioRecordService? oneHubAudioRecordService = null)
        {
            // An injected instance wins; otherwise it is resolved from Splat's locator, so a
            // registration must exist before this constructor runs.
            _oneHubAudioRecordService = oneHubAudioRecordService ?? Splat.Locator.Current.GetService<IOneHubAudioRecordService>();
            DefaultFilter = new AudioRecordFilter(TimeFilter.LastSeven, ListSort.Newest);

            // The remote service's subjects replay their last value, so the most recent created
            // record or deleted id already emitted is delivered as soon as these subscriptions are
            // made.
            var audioRecordCreatedSubscribe = _oneHubAudioRecordService.AudioRecordCreated.Subscribe(OnAudioRecordCreated);
            var audioRecordDeletedSubscribe = _oneHubAudioRecordService.AudioRecordDeleted.Subscribe(OnAudioRecordDeleted);

            // Bundling both subscriptions lets Dispose release them with one call.
            _cleanUp = Disposable.Create(() =>
            {
                audioRecordCreatedSubscribe.Dispose();
                audioRecordDeletedSubscribe.Dispose();
            });
        }

        /// <inheritdoc />
        public void Clear()
        {
            // Only the local list is emptied; nothing is deleted on the server.
            List.Clear();
        }

        /// <inheritdoc />
        public async Task DeleteEntryAsync(string audioRecordId)
        {
            // The record is removed on the server only; the local entry goes away when the deleted
            // event comes back through OnAudioRecordDeleted. A null or empty id throws
            // ArgumentNullException, and other failures are logged by the remote service without
            // being rethrown.
            await _oneHubAudioRecordService.DeleteAudioRecordAsync(audioRecordId);
        }

        /// <inheritdoc />
        protected override async Task<List<OneHubAudioRecord>> GetEntriesAsync()
        {
            // With RequestCount 20 and StartOffset 40, this asks for records 41 to 60 in the
            // filter's order. An empty list comes back when permission is missing or the call
            // fails.
            return await _oneHubAudioRecordService.GetAudioRecordsAsync(
                ListFilter.StartDate,
                ListFilter.EndDate,
                ListFilter.OrderBy,
                ListFilter.OrderDirection,
                ListFilter.RequestCount,
                StartOffset);
        }

        private void OnAudioRecordCreated(OneHubAudioRecord audioRecord)
        {
            void AddDelegate()
            {
                InsertListEntry(audioRecord);
            }

            // The insert is not applied on the event's thread; it is queued through the base class
            // and then run on the thread pool.
            Enqueue(async () =>
            {
                await Task.Run(AddDelegate);
            });
        }

        private void OnAudioRecordDeleted(string audioRecordId)
        {
            void DeleteDelegate()
            {
                DeleteListEntry(audioRecordId);
            }

            Enqueue(async () =>
            {
                await Task.Run(DeleteDelegate);
            });
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // The flag keeps a second Dispose from releasing the subscriptions again, while the
            // base class is still called every time.
            if (!_disposed)
            {
                if (disposing)
                {
                    _cleanUp?.Dispose();
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
