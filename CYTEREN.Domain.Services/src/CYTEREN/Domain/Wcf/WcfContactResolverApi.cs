/*
 * Resolves phone numbers to display names and searches contacts by name by asking the registered
 * resolver callbacks, which it reaches through InvokeCallbacks. Resolved numbers are cached by
 * trimmed number, so a repeated lookup is answered without any callback. Unresolved numbers are
 * not cached, so each lookup of one asks the callbacks again.
 */
using System.Collections.Concurrent;
using NLog;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.WCF.Model;
using CYTEREN.Domain.WCF.Wcf;
using CYTEREN.Domain.WCF.Wcf.Interfaces;
using CYTEREN.Utils;

namespace CYTEREN.Domain.Wcf;

public class WcfContactResolverApi : ContactResolverApi
{
    /// <summary>
    /// Keyed by trimmed number; entries are added only on a successful resolution, and this class
    /// never removes them.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _resolvedNumbersCache;
    private readonly ConcurrentDictionary<string, UccResolvedContact> _resolvedContactsCache;
    private readonly Logger _logger = NLogConfigurator.GetLogger4CurrentClass();

    internal WcfContactResolverApi()
    {
        _resolvedNumbersCache = new ConcurrentDictionary<string, string>();
        _resolvedContactsCache = new ConcurrentDictionary<string, UccResolvedContact>();
    }

    internal bool TryResolveNumberToName(string number, out string displayName)
    {
        displayName = null;
        if (string.IsNullOrEmpty(number))
        {
            return false;
        }

        // Trimming happens before the cache lookup, so " 123 " and "123" share one cache entry,
        // and a whitespace-only number fails like an empty one.
        number = number.Trim();
        if (string.IsNullOrEmpty(number))
        {
            return false;
        }

        if (_resolvedNumbersCache.TryGetValue(number, out displayName))
        {
            return true;
        }

        var foundName = false;
        var resolvedName = string.Empty;

        InvokeCallbacks(callback =>
        {
            var resolvedContact = callback.ResolveNumberToName(number);
            if (resolvedContact == null)
            {
                return;
            }

            foundName = true;
            // The display name is built from first name, last name, name and company. TryAdd
            // leaves any existing cache entry for this number unchanged.
            resolvedName = CommonUtils.MakeDisplayName(resolvedContact.FirstName, resolvedContact.LastName, resolvedContact.Name, resolvedContact.Company);
            _logger.Trace($"Resolved number {number} to {resolvedName}");
            _resolvedNumbersCache.TryAdd(number, resolvedName);
            _resolvedContactsCache.TryAdd(number, resolvedContact);
        }, true);

        if (!foundName)
        {
            return false;
        }

        displayName = resolvedName;
        return foundName;
    }

    internal bool TryFindContactsByName(string searchString, out List<UccResolvedContact> resolvedContacts)
    {
        var foundAnyContacts = false;
        // When no callback returns contacts, the out list ends up empty instead of null and the
        // method returns false.
        resolvedContacts = new List<UccResolvedContact>();
        List<UccResolvedContact>? contacts = null;
        var collectedContacts = new List<UccResolvedContact>();
        // Matches from every callback are collected, so a later callback without matches does not
        // discard contacts found by an earlier one.
        InvokeCallbacks(callback =>
        {
            contacts = callback.FindContactsByName(searchString);
            if (contacts == null || !contacts.Any())
            {
                return;
            }

            foundAnyContacts = true;
            collectedContacts.AddRange(contacts);
        }, true);
        
        resolvedContacts = collectedContacts;
        return foundAnyContacts;
    }
}
