/*
 * Declares OneHub conference operations: a paged query, create, update, start and delete, plus a
 * stream of ConferenceEventResponse messages from the API.
 */
using System.Reactive;
using Jalvotro.Onehub.Api.V1.Conference;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Conference.Models;

namespace CYTEREN.Domain.Services.Conference;

public interface IOneHubConferenceService : IOneHubService
{
    IObservable<ConferenceEventResponse> Events { get; }

    /// <summary>
    /// Pages by offset and limit, 20 by default, sorted by start time descending unless the caller
    /// chooses otherwise.
    /// </summary>
    Task<List<OneHubConference>> GetConferencesAsync(int offset, OneHubConferenceOrderBy orderBy = OneHubConferenceOrderBy.StartTime, OneHubOrderDirection orderDirection = OneHubOrderDirection.Descending, int limit = 20);

    Task CreateConferenceAsync(
        string name,
        DateTime startTime,
        OneHubRecurrence recurrence,
        List<OneHubConferenceParticipant> participants);

    /// <summary>
    /// Takes every field that create takes plus the conference id, so an update supplies the full
    /// definition, including participants.
    /// </summary>
    Task UpdateConferenceAsync(
        string conferenceId,
        string name,
        DateTime startTime,
        OneHubRecurrence recurrence,
        List<OneHubConferenceParticipant> participants);

    Task StartConferenceAsync(string conferenceId, string phoneId = null);

    Task DeleteConferenceAsync(string conferenceId);
}
