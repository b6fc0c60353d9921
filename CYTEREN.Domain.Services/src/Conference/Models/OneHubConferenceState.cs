/*
 * Lifecycle states of a conference; Unspecified is the zero default.
 */
namespace CYTEREN.Domain.Services.Conference.Models;

public enum OneHubConferenceState
{
    Unspecified,

    Planned,

    Active,

    Concluded,
}
