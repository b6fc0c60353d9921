/*
 * Immutable record pairing a call id with a call-back-on-busy state.
 */
namespace CYTEREN.Domain.Services.Call.Models
{
    public record OneHubCallBackOnBusyRequest(string CallId, OneHubCallBackOnBusyState CallBackOnBusyState);
}
