/*
 * Voicemail sort keys; Id is 1, and the explicit values skip 2 and 3.
 */
namespace CYTEREN.Domain.Services.Voicemail.Models;

public enum OneHubVoiceMailOrderBy
{
    Unspecified,
    Id,
    RemoteCallParticipantName = 4,
    StartTime = 5,
    Duration = 6
}
