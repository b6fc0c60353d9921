/*
 * Sends and receives files with chat peers through Smack's file transfer API, limited to in-band
 * bytestreams. Initialize registers this object as the transfer listener on the chat service's
 * connection. Incoming requests are held in a dictionary keyed by stream ID until ReceiveFile
 * claims them, through the user or through auto-accept for images, or until RejectFile drops them;
 * UnInitialize rejects whatever is still pending. Each send or receive runs on a background task
 * that polls progress into a FileTransferDetails tracked by the chat session, then posts a chat
 * message with the outcome and removes the transfer from the session.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using org.jivesoftware.smack;
using org.jivesoftware.smack.packet;
using org.jivesoftware.smackx.filetransfer;
using CYTEREN.Domain.Services.Chat.Models;
using CYTEREN.Localization;
using CYTEREN.Utils;
using CYTEREN.Utils.Extensions;
using SolvaRia.Utils.Utils;
using File = java.io.File;

namespace CYTEREN.Domain.Services.Chat
{
    public sealed class FileTransferController : FileTransferListener, IDisposable
    {
        /// <summary>
        /// Resolved once per process. It is the initial ReceivedFilesFolder and the fallback when
        /// the requested folder cannot be created.
        /// </summary>
        private static readonly string DefaultDownloadPath = NativeUtils.GetKnownFolderPath(KnownFolder.Downloads);

        private readonly Logger _logger;
        private readonly ChatService _chatService;
        /// <summary>
        /// Requests announced by peers but not yet accepted or rejected, keyed by stream ID. Every
        /// consumer takes an entry out with TryRemove, so only one accept or reject can claim a
        /// given request.
        /// </summary>
        private readonly ConcurrentDictionary<string, FileTransferRequest> _pendingFileTransferRequests = new();
        /// <summary>
        /// Null until Initialize runs, and null again after UnInitialize.
        /// </summary>
        private FileTransferManager _fileTransferManager;

        public FileTransferController(ChatService chatService, string agentName)
        {
            _logger = NLogConfigurator.GetLogger4CurrentClass(agentName);
            _chatService = chatService;

            AutoAcceptImageFiles = false;
            ReceivedFilesFolder = DefaultDownloadPath;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether images files will be download automatically.
        ///     The default value is <code>false</code>.
        /// </summary>
        internal bool AutoAcceptImageFiles { get; set; }

        /// <summary>
        /// Folder ReceiveFile uses when no folder is passed. It starts as the user's Downloads
        /// folder.
        /// </summary>
        internal string ReceivedFilesFolder { get; set; }

        public void Dispose()
        {
            UnInitialize();
        }

        public void Initialize()
        {
            // Clears the previous registration and the pending requests first, so calling
            // Initialize again leaves a single listener on the current connection.
            UnInitialize();

            _fileTransferManager = FileTransferManager.getInstanceFor(_chatService.OpenFireConnection);
            _fileTransferManager.addFileTransferListener(this);
            // Static Smack setting, so it affects all file transfer negotiation in the process,
            // not only this controller's.
            FileTransferNegotiator.IBB_ONLY = true;
        }

        public void UnInitialize()
        {
            try
            {
                // Each pending request is rejected so the peer gets an answer before the
                // dictionary is emptied.
                foreach (var fileTransferRequest in _pendingFileTransferRequests.Values) fileTransferRequest.reject();

                _pendingFileTransferRequests.Clear();
                if (_fileTransferManager != null) _fileTransferManager.removeFileTransferListener(this);
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
            finally
            {
                // Reset even when cleanup threw, which leaves the controller uninitialized.
                _fileTransferManager = null;
            }
        }

        /// <summary>
        /// Checks run in order: connection, then a destination JID with a resource, then the local
        /// file. The first failure returns with the status set and a chat message added. Otherwise
        /// the details object is returned at once while the transfer runs in the background, and
        /// callers follow its status and progress.
        /// </summary>
        internal FileTransferDetails SendFile(Peer2PeerChatSession chatSession, string localFileFullPath)
        {
            var fileTransferInfo = new FileTransferDetails(localFileFullPath, true);

            // Shared by the three early exits: logs the warning, stores the status and posts that
            // status's chat message. For example, NotConnected falls through
            // GetFormatStringForStatus to the generic sent-file error text.
            FileTransferDetails Fail(FileTransferStatus status, string warning)
            {
                _logger.Warn(warning);
                fileTransferInfo.FileTransferStatus = status;
                AddSentFileMessage(chatSession, localFileFullPath, GetFormatStringForStatus(status));
                return fileTransferInfo;
            }

            if (_chatService?.OpenFireConnection == null)
                return Fail(FileTransferStatus.NotConnected, "Not connected to OpenFire. Ignore file transfer request.");
            
            // asEntityFullJidIfPossible gives null for a JID without a resource, as when
            // FindFileTransferDestinationJid falls back to the bare JID; the check below then
            // fails with NoDestinationWithResource.
            fileTransferInfo.FullJabberId = FindFileTransferDestinationJid(chatSession).asEntityFullJidIfPossible();
            
            if (fileTransferInfo.FullJabberId == null || !fileTransferInfo.FullJabberId.hasResource())
                return Fail(FileTransferStatus.NoDestinationWithResource, "No full jabberId for session " + chatSession.PeerName);
            
            if (!global::System.IO.File.Exists(localFileFullPath))
                return Fail(FileTransferStatus.FileNotFound, "File not found. Ignore file transfer request.");

            SendFile(chatSession, fileTransferInfo);
            return fileTransferInfo;
        }

        /// <summary>
        /// Picks the JID to send to. The session's last received JID is used if it is still among
        /// the peer's presences. Otherwise the first presence flagged IsCyterenClient is used, then
        /// the first presence with a resource, and finally the bare JID.
        /// </summary>
        private org.jxmpp.jid.Jid FindFileTransferDestinationJid(Peer2PeerChatSession chatSession)
        {
            var presences = _chatService.RosterController.GetPresencesForJabberId(chatSession.PeerBareJid);
            // A match keeps the transfer on the resource the peer last wrote from. A last JID that
            // has no current presence is skipped.
            if (presences.Any(rosterPresence => rosterPresence.Jid.HasEqualValue(chatSession.LastReceivedJabberId)))
            {
                return chatSession.LastReceivedJabberId;
            }
            
            // 1.) Prefer a full JID of a CyteRen client 
            foreach (var rosterPresence in presences.Where(rosterPresence => rosterPresence.IsCyterenClient))
            {
                return rosterPresence.Jid;
            }

            // 2.) Otherwise, take the first one with a resource 
            foreach (var rosterPresence in presences.Where(rosterPresence => rosterPresence.Jid.hasResource()))
            {
                return rosterPresence.Jid;
            }

            // 3.) As fallback, use the bare JID without a resource
            return chatSession.PeerBareJid;
        }

        /// <summary>
        /// Returns at once. The transfer is added to the session first and removed in finally, so
        /// the session's outgoing list holds only transfers still running, whatever the outcome.
        /// </summary>
        private void SendFile(Peer2PeerChatSession chatSession, FileTransferDetails fileTransferDetails)
        {
            Task.Run(() =>
            {
                try
                {
                    chatSession.AddOutgoingFileTransfer(fileTransferDetails);

                    var fileInfo = new FileInfo(fileTransferDetails.LocalFileFullPath);
                    var fileSize = fileInfo.Length;
                    var file = new File(fileTransferDetails.LocalFileFullPath);
                    // Reads the manager when the task runs. If UnInitialize has set it to null,
                    // this throws and the catch reports Error.
                    var outgoingFileTransferForPeer = _fileTransferManager.createOutgoingFileTransfer(fileTransferDetails.FullJabberId);
                    _logger.Info($"Send {fileTransferDetails.LocalFileFullPath}, size {fileSize} to {fileTransferDetails.FullJabberId.toString()}");
                    outgoingFileTransferForPeer.sendFile(file, fileInfo.Name);

                    // Polls every 250 ms. Smack reports progress as a fraction from 0 to 1, scaled
                    // here to percent, so 0.42 becomes 42.
                    while (!outgoingFileTransferForPeer.isDone())
                    {
                        fileTransferDetails.FileTransferStatus = GetFileTransferStatus(outgoingFileTransferForPeer);
                        fileTransferDetails.Progress = outgoingFileTransferForPeer.getProgress() * 100;
                        Thread.Sleep(250);
                    }

                    _logger.Info($"File transfer done. Status: {outgoingFileTransferForPeer.getStatus()}");
                    fileTransferDetails.FileTransferStatus = GetFileTransferStatus(outgoingFileTransferForPeer);
                    // Progress is set to 100 only on Complete, because the last poll may have read
                    // a lower value. Other outcomes keep the last polled value.
                    if (fileTransferDetails.FileTransferStatus == FileTransferStatus.Complete)
                    {
                        fileTransferDetails.Progress = 100;
                    }

                    AddSentFileMessage(chatSession, fileTransferDetails.LocalFileFullPath, GetFormatStringForStatus(fileTransferDetails.FileTransferStatus));
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Could not send file.");
                    fileTransferDetails.FileTransferStatus = FileTransferStatus.Error;
                    AddSentFileMessage(chatSession, fileTransferDetails.LocalFileFullPath, GetFormatStringForStatus(FileTransferStatus.Error));
                }
                finally
                {
                    chatSession.RemoveOutgoingFileTransfer(fileTransferDetails);
                }
            });
        }

        /// <summary>
        /// Maps Smack's status to FileTransferStatus by ordinal, so both enums must list their
        /// members in the same order. Error is then split further: a peer's not_acceptable
        /// rejection becomes Refused.
        /// </summary>
        private static FileTransferStatus GetFileTransferStatus(FileTransfer fileTransfer)
        {
            var result = (FileTransferStatus)fileTransfer.getStatus().ordinal();
            if (result == FileTransferStatus.Error)
            {
                // A rejected file transfer results in a XmppErrorException (not_acceptable) being associated with the FileTransfer
                if (fileTransfer.getException() is XMPPException.XMPPErrorException { } xmppErrorException &&
                    xmppErrorException.getStanzaError().getCondition() == StanzaError.Condition.not_acceptable)
                {
                    result = FileTransferStatus.Refused;
                }
            }
            return result;
        }

        private static void AddSentFileMessage(Peer2PeerChatSession chatSession, string localFileFullPath, string formatString)
        {
            var displayUri = ToDisplayUri(localFileFullPath);

            // Posted as a sent message with a fresh GUID as its ID and the local time. The format
            // string receives the display URI as {0}.
            chatSession.AddSentChatMessage(Guid.NewGuid().ToString(), string.Format(formatString, displayUri), DateTime.Now);
        }

        private static string ToDisplayUri(string localFileFullPath)
        {
            if (string.IsNullOrEmpty(localFileFullPath))
            {
                return string.Empty;
            }
            
            if (!Uri.TryCreate(localFileFullPath, UriKind.Absolute, out var result))
            {
                return localFileFullPath;
            }

            return result.AbsoluteUri;
        }

        /// <summary>
        /// Complete shows only the URI. Refused and Cancelled have their own texts. Every other
        /// status, including the early-exit statuses from SendFile, uses the generic sent-file
        /// error text.
        /// </summary>
        private static string GetFormatStringForStatus(FileTransferStatus status)
        {
            switch (status)
            {
                case FileTransferStatus.Complete: return "{0}";
                case FileTransferStatus.Refused: return LocalizationResource.ChatMessageFileTransferRefused;
                case FileTransferStatus.Cancelled: return LocalizationResource.ChatMessageFileTransferCancelled;
                default: break;
            }
            return LocalizationResource.ChatMessageSentFileError;
        }

        /// <summary>
        /// Smack listener callback for each incoming request. The work moves to a background task
        /// so the callback returns at once. A request with a file name is stored as pending before
        /// the chat session is opened, so it can later be accepted or rejected by stream ID. If no
        /// session opens, the request stays pending until UnInitialize.
        /// </summary>
        public void fileTransferRequest(FileTransferRequest fileTransferRequest)
        {
            Task.Run(async () =>
            {
                try
                {
                    var filename = fileTransferRequest.getFileName();
                    _logger.Info($"fileTransferRequest {filename}, {fileTransferRequest.getStreamID()}, {fileTransferRequest.getRequestor()}");

                    if (string.IsNullOrEmpty(filename))
                    {
                        _logger.Warn("Reject file transfer request without file name.");
                        fileTransferRequest.reject();
                        return;
                    }

                    // TryAdd ignores a second request with the same stream ID, and the first one
                    // stays pending.
                    _pendingFileTransferRequests.TryAdd(fileTransferRequest.getStreamID(), fileTransferRequest);

                    var chatSession = await _chatService.OpenPeer2PeerChatSessionAsync(fileTransferRequest.getRequestor().asBareJid(), true, false);
                    if (chatSession == null)
                    {
                        return;
                    }

                    var fileTransferDetails = new FileTransferDetails(filename, false, fileTransferRequest.getStreamID());
                    chatSession.AddIncomingFileTransfer(fileTransferDetails);

                    // Auto-accept applies IsImageFilename to the file name the peer supplied.
                    // Other files wait in the session for the user.
                    if (AutoAcceptImageFiles && filename.IsImageFilename())
                    {
                        ReceiveFile(chatSession, fileTransferDetails);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Could not enqueue file transfer request");
                }
            });
        }

        /// <summary>
        /// Only rejects a request that is still in the pending dictionary. If it was already
        /// claimed or never stored, nothing is sent and the status stays as it was. The session
        /// entry is still removed whenever a stream ID is present.
        /// </summary>
        internal void RejectFile(Peer2PeerChatSession chatSession, FileTransferDetails fileTransferDetails)
        {
            if (string.IsNullOrEmpty(fileTransferDetails.StreamId))
            {
                return;
            }

            _logger.Info("RejectFile " + fileTransferDetails.StreamId);
            try
            {
                if (!_pendingFileTransferRequests.TryRemove(fileTransferDetails.StreamId, out var fileTransferRequest))
                {
                    return;
                }

                fileTransferRequest.reject();
                fileTransferDetails.FileTransferStatus = FileTransferStatus.Refused;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Could not reject file transfer request");
            }
            finally
            {
                chatSession.RemoveIncomingFileTransfer(fileTransferDetails);
            }
        }

        /// <summary>
        /// Synchronous checks run first, and each failure sets a status and returns. On success a
        /// local path is chosen, the background receive starts, and the same details object is
        /// returned while the transfer continues. The request is taken out of the dictionary before
        /// the folder and name checks, so those later failures must reject it themselves.
        /// </summary>
        internal FileTransferDetails ReceiveFile(Peer2PeerChatSession chatSession, FileTransferDetails fileTransferDetails, string destinationFolder = null)
        {
            // A null folder means ReceivedFilesFolder; the auto-accept path in fileTransferRequest
            // relies on this.
            destinationFolder ??= ReceivedFilesFolder;
            // On this exit the status is Error, but the request stays in the pending dictionary.
            if (chatSession == null)
            {
                fileTransferDetails.FileTransferStatus = FileTransferStatus.Error;
                return fileTransferDetails;
            }

            if (string.IsNullOrEmpty(destinationFolder))
            {
                _logger.Error("Download directory " + destinationFolder + " not provided. Reject file transfer request.");
                fileTransferDetails.FileTransferStatus = FileTransferStatus.FolderNotFound;
                return fileTransferDetails;
            }

            if (string.IsNullOrEmpty(fileTransferDetails.StreamId))
            {
                fileTransferDetails.FileTransferStatus = FileTransferStatus.StreamNotFound;
                chatSession.RemoveIncomingFileTransfer(fileTransferDetails);
                return fileTransferDetails;
            }

            _logger.Info("AcceptFile " + fileTransferDetails.StreamId);
            if (!_pendingFileTransferRequests.TryRemove(fileTransferDetails.StreamId, out var fileTransferRequest))
            {
                fileTransferDetails.FileTransferStatus = FileTransferStatus.StreamNotFound;
                chatSession.RemoveIncomingFileTransfer(fileTransferDetails);
                return fileTransferDetails;
            }

            // If the folder cannot be created, Downloads is used instead. The Exists check below
            // then handles the case where that folder is missing too.
            if (!CommonUtils.TryCreateDirectoryIfNotExists(destinationFolder))
            {
                destinationFolder = DefaultDownloadPath;
            }
            
            if (!Directory.Exists(destinationFolder))
            {
                _logger.Error("Download directory " + destinationFolder + " does not exist. Reject file transfer request.");
                fileTransferRequest.reject();
                fileTransferDetails.FileTransferStatus = FileTransferStatus.FolderNotFound;
                chatSession.RemoveIncomingFileTransfer(fileTransferDetails);
                return fileTransferDetails;
            }

            var requestFileName = Path.GetFileName(fileTransferRequest.getFileName());
            if (string.IsNullOrEmpty(requestFileName) || requestFileName == "." || requestFileName == "..")
            {
                _logger.Warn("Reject file transfer request without valid file name.");
                fileTransferRequest.reject();
                fileTransferDetails.FileTransferStatus = FileTransferStatus.Error;
                chatSession.RemoveIncomingFileTransfer(fileTransferDetails);
                return fileTransferDetails;
            }

            var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(requestFileName);
            var extension = Path.GetExtension(requestFileName);
            var localFileFullPath = "";
            // Looks for a free name by inserting a counter before the extension: report.pdf, then
            // report-1.pdf, report-2.pdf, and so on up to report-999.pdf.
            for (int i = 0; i < 1000; i++)
            {
                if (i == 0)
                {
                    localFileFullPath = Path.Combine(destinationFolder, requestFileName);
                }
                else
                {
                    string fileName = $"{fileNameWithoutExtension}-{i}{extension}";
                    localFileFullPath = Path.Combine(destinationFolder, fileName);
                }

                if (!global::System.IO.File.Exists(localFileFullPath))
                {
                    break;
                }
            }

            fileTransferDetails.LocalFileFullPath = localFileFullPath;
            ReceiveFile(chatSession, fileTransferDetails, fileTransferRequest);

            return fileTransferDetails;
        }

        /// <summary>
        /// Background half of a receive. It accepts the request, creates the local file, starts
        /// Smack's receive into it and polls every 250 ms. On success and on failure, a message
        /// received from the requester reports the result, and finally removes the entry from the
        /// session.
        /// </summary>
        private void ReceiveFile(Peer2PeerChatSession chatSession, FileTransferDetails fileTransferDetails, FileTransferRequest fileTransferRequest)
        {
            Task.Run(() =>
            {
                _logger.Info("");
                var previousProgress = 0.0;
                try
                {
                    fileTransferDetails.FileTransferStatus = FileTransferStatus.Initial;
                    var incomingFileTransfer = fileTransferRequest.accept();
                    var requestor = fileTransferRequest.getRequestor();

                    _logger.Trace("Create local file " + fileTransferDetails.LocalFileFullPath);
                    var localFile = new File(fileTransferDetails.LocalFileFullPath);
                    localFile.createNewFile();

                    var fileSize = incomingFileTransfer.getFileSize();
                    _logger.Info($"Receive file {fileTransferDetails.LocalFileFullPath}, size {fileSize}");
                    incomingFileTransfer.receiveFile(localFile);

                    var lastDateReceivedSameProgress = TimeSpan.Zero;
                    string resultChatMessage;
                    while (!incomingFileTransfer.isDone())
                    {
                        var progress = incomingFileTransfer.getProgress();
                        fileTransferDetails.Progress = progress * 100;
                        fileTransferDetails.FileTransferStatus = GetFileTransferStatus(incomingFileTransfer);

                        // Stall detection: when progress is unchanged, the time of the first
                        // unchanged poll is kept, and a change in progress resets it.
                        // TimeSpan.Zero means no stall is being timed. For example, progress stuck
                        // from 10:00:00 leads to a cancel at the first poll after 10:00:15.
                        if (previousProgress.Equals(progress))
                        {
                            if (lastDateReceivedSameProgress == TimeSpan.Zero)
                            {
                                lastDateReceivedSameProgress = DateTime.Now.TimeOfDay;
                            }
                            else
                            {
                                var diffTimeSpan = DateTime.Now.TimeOfDay - lastDateReceivedSameProgress;
                                if (diffTimeSpan.Seconds >= 15)
                                {
                                    _logger.Trace($"The file transfer is pending, but the time limit has expired, so the transfer will be canceled. Current state: {incomingFileTransfer.getStatus()}");
                                    // After the cancel the loop exits. The final status read below
                                    // is then not Complete, so the error message is posted.
                                    incomingFileTransfer.cancel();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            previousProgress = progress;
                            lastDateReceivedSameProgress = TimeSpan.Zero;
                        }

                        Thread.Sleep(250);
                    }

                    fileTransferDetails.FileTransferStatus = GetFileTransferStatus(incomingFileTransfer);
                    _logger.Info($"Receiving file {fileTransferDetails.LocalFileFullPath} completed with state {fileTransferDetails.FileTransferStatus}");

                    if (fileTransferDetails.FileTransferStatus == FileTransferStatus.Complete)
                    {
                        // The message carries the local file as a file URI. IsImageFilename
                        // chooses between the image text and the file text.
                        var uri = new Uri(fileTransferDetails.LocalFileFullPath);
                        var absoluteUri = uri.AbsoluteUri;
                        resultChatMessage = string.Format(fileTransferDetails.LocalFileFullPath.IsImageFilename() ? LocalizationResource.ChatMessageReceivedImage : LocalizationResource.ChatMessageReceivedFile, absoluteUri);

                        fileTransferDetails.Progress = 100;
                    }
                    else
                    {
                        resultChatMessage = string.Format(LocalizationResource.ChatMessageReceivedFileError, fileTransferRequest.getFileName());
                    }

                    // Posted as received from the requester's bare JID, with a fresh GUID as the
                    // message ID and the local time.
                    chatSession.AddReceivedChatMessage(requestor.asBareJid(), Guid.NewGuid().ToString(), resultChatMessage, DateTime.Now, chatSession.PeerName, false);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Could not accept file transfer request.");
                    fileTransferDetails.FileTransferStatus = FileTransferStatus.Error;
                    chatSession.AddReceivedChatMessage(fileTransferRequest.getRequestor().asBareJid(), Guid.NewGuid().ToString(), string.Format(LocalizationResource.ChatMessageReceivedFileError, fileTransferRequest.getFileName()), DateTime.Now, chatSession.PeerName, false);
                }
                finally
                {
                    chatSession.RemoveIncomingFileTransfer(fileTransferDetails);
                }
            });
        }
    }
}
