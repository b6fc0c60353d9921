/*
 * Immutable record of the call id, phone id and context used to accept a call.
 */
namespace CYTEREN.Domain.Services.Call.Models
{
    public record OneHubAcceptCallRequested(string CallId, string PhoneId, string Context);
}
