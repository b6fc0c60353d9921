using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Conference.Models;

/// <summary>
/// Positional record carrying one conference participant's identifiers, contact details, moderator
/// flag and call-on-start flag.
/// </summary>
public record OneHubConferenceParticipant(string ParticipantId, string UserId, string DisplayName, string PhoneNumber, bool IsModerator, bool CallOnStart, string EmailAddress);
