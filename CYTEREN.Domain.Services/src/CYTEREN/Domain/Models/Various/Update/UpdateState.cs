/*
 * States of an update check; None is the zero default.
 */
namespace CYTEREN.Domain.Models.Various.Update;

public enum UpdateState
{
    None,
    Error,
    Checking,
    Unavailable,
    Available,
    InitializedUpdate
}
