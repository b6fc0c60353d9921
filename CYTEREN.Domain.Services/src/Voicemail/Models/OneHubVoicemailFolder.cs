/*
 * Unspecified is the zero value and the default folder argument for voicemail queries.
 */
namespace CYTEREN.Domain.Services.Voicemail.Models;

public enum OneHubVoicemailFolder
{
    Unspecified,
    Inbox,
    Private,
    Old
}
