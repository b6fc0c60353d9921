/*
 * Kinds of call forwarding and transfer; only Unspecified has an explicit value, 0, and the rest
 * count up from 1.
 */
namespace CYTEREN.Domain.Services.Call.Models;

public enum OneHubForwardType
{
    // ReSharper disable once UnusedMember.Global
    Unspecified = 0,
    Interactive,
    Unconditional,
    Busy,
    NoReply,
    Pickup,
    BlindTransfer,
    Transfer,
    BlindTransferNoReply
}
