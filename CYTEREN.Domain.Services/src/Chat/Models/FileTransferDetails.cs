/*
 * Tracks one file transfer's local path, direction, status and progress, and publishes status and
 * progress changes as observables. Each observable is backed by a ReplaySubject of size one, so a
 * late subscriber still receives the most recent value first. The setters are internal, so only
 * the owning assembly moves a transfer forward; outside code can only read or subscribe.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using org.jxmpp.jid;

namespace CYTEREN.Domain.Services.Chat.Models
{
    public class FileTransferDetails
    {
        /// <summary>
        /// Replays the last progress value to each new subscriber.
        /// </summary>
        private readonly ReplaySubject<double> _hasProgressChanged = new ReplaySubject<double>(1);
        
        private readonly ReplaySubject<FileTransferStatus> _hasStatusChanged = new ReplaySubject<FileTransferStatus>(1);

        private double _progress;
        private FileTransferStatus _status = FileTransferStatus.Initial;

        internal FileTransferDetails(String localFileFullPath, bool outgoing, string streamId = null)
        {
            LocalFileFullPath = localFileFullPath;
            Outgoing = outgoing;
            // Assigned through the property rather than the field, so the change away from Initial
            // is published to status subscribers.
            FileTransferStatus = outgoing ? FileTransferStatus.PendingForUpload : FileTransferStatus.Connecting;
            Progress = 0.0;
            StreamId = streamId;
        }

        internal EntityFullJid FullJabberId { get; set; }

        internal String StreamId { get; }

        public String LocalFileFullPath { get; internal set; }
        public Boolean Outgoing { get; }
        public FileTransferStatus FileTransferStatus
        {
            get => _status;
            internal set
            {
                // Setting the same status again publishes nothing, so subscribers see each status
                // change once.
                if (value == _status)
                {
                    return;
                }

                _status = value;
                _hasStatusChanged.OnNext(value);
            }
        }

        /// <summary>
        /// True for the listed error, refusal, cancellation and not-found statuses; any other
        /// status yields false.
        /// </summary>
        public bool Failed
        {
            get
            {
                switch (FileTransferStatus)
                {
                    case FileTransferStatus.Error:
                    case FileTransferStatus.Refused:
                    case FileTransferStatus.Cancelled:
                    case FileTransferStatus.NotConnected:
                    case FileTransferStatus.NoDestinationWithResource:
                    case FileTransferStatus.FileNotFound:
                    case FileTransferStatus.StreamNotFound:
                    case FileTransferStatus.FolderNotFound:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public double Progress
        {
            get => _progress;
            internal set
            {
                // Unlike the status, every assignment is published, even a repeat of the same
                // value.
                _progress = value;
                _hasProgressChanged.OnNext(value);
            }
        }

        /// <summary>
        /// AsObservable hides the subject, so subscribers cannot push values into it.
        /// </summary>
        public IObservable<double> HasProgressChanged => _hasProgressChanged.AsObservable();
    
        public IObservable<FileTransferStatus> HasStatusChanged => _hasStatusChanged.AsObservable();
    }
}
