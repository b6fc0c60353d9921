/*
 * Sort keys for conference queries; Undefined is the zero default.
 */
namespace CYTEREN.Domain.Services.Conference.Models;

public enum OneHubConferenceOrderBy
{
    Undefined,

    Id,

    Name,

    StartTime,
}
