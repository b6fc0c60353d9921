/*
 * Lists and streams redirects, enables or disables them by id, and updates their target.
 */
using DynamicData;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Redirect.Models;

namespace CYTEREN.Domain.Services.Redirect
{
    public interface IOneHubRedirectService : IOneHubService
    {
        IObservable<IChangeSet<OneHubRedirect>> Connect();

        List<OneHubRedirect> GetRedirects();

        /// <summary>
        /// The two overloads pick the target: a phone number or a mailbox, each with a timeout.
        /// </summary>
        Task UpdateRedirectAsync(string redirectId, string phoneNumber, TimeSpan timeout);

        Task UpdateRedirectAsync(string redirectId, OneHubMailbox mailbox, TimeSpan timeout);

        Task EnableRedirectAsync(string redirectId);

        Task DisableRedirectAsync(string redirectId);
    }
}
