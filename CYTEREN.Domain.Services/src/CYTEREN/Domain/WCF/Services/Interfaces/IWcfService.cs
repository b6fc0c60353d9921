using CYTEREN.Domain.WCF.Model;

namespace CYTEREN.Domain.WCF.Services.Interfaces;

/// <summary>
/// The programs connected to the local API, as the domain services ask them: whether their mail program's
/// contacts are ready, the name behind a number and the contacts matching a name (null: none known).
/// </summary>
public interface IWcfService
{
    IObservable<bool> IsOutlookConnectedChanged { get; }

    Task<string?> ResolveNumberToNameAsync(string number);

    Task<List<UccResolvedContact>?> FindContactsByNameAsync(string searchTerm, CancellationToken cancellationToken);
}
