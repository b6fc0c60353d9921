/*
 * Resolves phone numbers to names by trying the local Outlook lookup before the WCF service. It
 * signals through ContactsUpdated when either source becomes connected or finishes caching.
 */
using System.Reactive;
using System.Reactive.Linq;
using CYTEREN.Domain.Services.Outlook;
using CYTEREN.Domain.Utils;
using CYTEREN.Domain.WCF.Services.Interfaces;

namespace CYTEREN.Domain.Services.ContactResolver;

public sealed class ContactResolverService : IContactResolverService
{
    #region Private Member

    private readonly IOutlookService _outlookService;
    private readonly IWcfService _wcfService;

    #endregion

    #region IContactResolverService Members

    public IObservable<Unit> ContactsUpdated { get; }

    #endregion

    #region Constructor

    public ContactResolverService(
        IOutlookService? outlookService = null,
        IWcfService? wcfService = null)
    {
        _outlookService = ValidateUtils.EnsureService(outlookService);
        _wcfService = ValidateUtils.EnsureService(wcfService);

        // Only true values pass, so a disconnect or unfinished caching emits nothing; each true
        // value from either source emits one Unit.
        ContactsUpdated = Observable.Merge(
            _wcfService.IsOutlookConnectedChanged.Where(x => x).Select(_ => Unit.Default),
            _outlookService.IsCachingFinishedChanged.Where(x => x).Select(_ => Unit.Default)
        );
    }

    #endregion

    #region IContactResolverService Members

    /// <summary>
    /// A disconnected Outlook service, or a null or empty Outlook result, falls through to the WCF
    /// lookup, whose result is returned as is, null included.
    /// </summary>
    public async Task<string?> ResolveNumberToNameAsync(string number)
    {
        // 1) First resolve Number to Name using the Outlook service, if it is connected
        if (_outlookService.IsConnected)
        {
            // Resolve name using Outlook service
            var name = _outlookService.ResolveNumberToName(number);
            // Return name if it was found, else continue
            if (!String.IsNullOrEmpty(name))
                return name;
        }

        return await _wcfService.ResolveNumberToNameAsync(number);
    }

    #endregion
}
