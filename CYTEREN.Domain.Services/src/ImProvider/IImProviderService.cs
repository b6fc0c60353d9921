/*
 * Tracks instant-messaging connection state and contact data. loginId and xmppDomain may be left
 * out, and then default to null.
 */
using SolvaRia.IMProvider.Interfaces;

namespace CYTEREN.Domain.Services.ImProvider
{
    public interface IImProviderService : IDisposable
    {
        IObservable<string?> ShowRelatedChatChanged { get; }

        Task UpdateConnectionStateAsync(bool isConnected, bool isInstantMessagingEnabled, string? loginId = null,
            string? xmppDomain = null);

        void UpdateUcOfficeContact(IUcOfficeUser ucOfficeUser);
    }
}
