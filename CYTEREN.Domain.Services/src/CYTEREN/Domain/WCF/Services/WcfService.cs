using System.Reactive.Linq;
using System.Reactive.Subjects;
using CYTEREN.Domain.Wcf;
using CYTEREN.Domain.WCF.Model;
using CYTEREN.Domain.WCF.Services.Interfaces;
using CYTEREN.Domain.WCF.Wcf;

namespace CYTEREN.Domain.WCF.Services;

/// <summary>
/// The local API as the program registers it. The search and contact resolver services need it when they are
/// created, and a connection API needs them when it is created, so this comes first and the connection APIs later:
/// the host calls <see cref="Open"/> in the session of each program that connects (its operation context current)
/// and serves it the connection API returned, over its WCF transport. The domain services ask the program that
/// connected last; before any did, there is no name and no contact to get.
/// </summary>
public sealed class WcfService : IWcfService
{
    private readonly BehaviorSubject<ConnectionApi?> _connectionApi = new(null);

    private ConnectionApi? ConnectionApi => _connectionApi.Value;

    public IObservable<bool> IsOutlookConnectedChanged =>
        _connectionApi.Select(api => api?.IsOutlookConnectedChanged ?? Observable.Never<bool>()).Switch();

    public ConnectionApi Open(bool isInterestedInCalendarState)
    {
        var connectionApi = new WcfConnectionApi(isInterestedInCalendarState);
        _connectionApi.OnNext(connectionApi);
        return connectionApi;
    }

    public Task<string?> ResolveNumberToNameAsync(string number) =>
        ConnectionApi?.ResolveNumberToNameAsync(number) ?? Task.FromResult<string?>(null);

    public Task<List<UccResolvedContact>?> FindContactsByNameAsync(string searchTerm, CancellationToken cancellationToken) =>
        ConnectionApi?.FindContactsByNameAsync(searchTerm, cancellationToken) ?? Task.FromResult<List<UccResolvedContact>?>(null);
}
