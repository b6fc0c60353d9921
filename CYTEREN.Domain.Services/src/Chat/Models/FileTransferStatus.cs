/*
 * States and failure reasons of a chat file transfer. Error is zero, so an unset value reads as
 * Error, not Initial.
 */
namespace CYTEREN.Domain.Services.Chat.Models;

public enum FileTransferStatus
{
    Error = 0,

    Initial = 1,

    NegotiatingTransfer = 2,

    Refused = 3,

    NegotiatingStream = 4,

    Negotiated = 5,

    InProgress = 6,

    Complete = 7,

    Cancelled = 8,

    IncomingFileTransferRequested = 9,

    NotConnected = 10,

    NoDestinationWithResource = 11,

    FileNotFound = 12,

    StreamNotFound = 13,

    FolderNotFound = 14,

    Connecting = 15,

    PendingForUpload = 16,
}
