/*
 * Resolves a phone number to a name; ContactsUpdated signals changed contact data.
 */
using System.Reactive;

namespace CYTEREN.Domain.Services.ContactResolver;

public interface IContactResolverService
{
    IObservable<Unit> ContactsUpdated { get; }

    Task<string> ResolveNumberToNameAsync(string number);
}
