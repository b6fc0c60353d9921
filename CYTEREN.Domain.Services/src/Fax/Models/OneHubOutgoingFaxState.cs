namespace CYTEREN.Domain.Services.Fax.Models;

/// <summary>
/// Server-side states of an outgoing fax; Unspecified is the default value of an unset field.
/// </summary>
public enum OneHubOutgoingFaxState
{
    Unspecified,

    /// <summary>
    /// Fax is queued but not yet processed by the server.
    /// </summary>
    Waiting,

    /// <summary>
    /// The PDF file could not be found on the server.
    /// </summary>
    NoFile,

    /// <summary>
    /// The fax is being prepared for sending (TIFF conversion, etc.).
    /// </summary>
    Proceeding,

    /// <summary>
    /// No answer from the receiving end.
    /// </summary>
    NoAnswer,

    /// <summary>
    /// The receiving end is busy.
    /// </summary>
    Busy,

    /// <summary>
    /// The fax is currently being transmitted.
    /// </summary>
    Sending,

    /// <summary>
    /// The receiving number is not a valid fax number.
    /// </summary>
    NoFax,

    /// <summary>
    /// The fax has been successfully sent.
    /// </summary>
    Sent,

    /// <summary>
    /// The fax sending failed.
    /// </summary>
    Failed,

    /// <summary>
    /// The state could not be determined.
    /// </summary>
    Uncertain,
}
