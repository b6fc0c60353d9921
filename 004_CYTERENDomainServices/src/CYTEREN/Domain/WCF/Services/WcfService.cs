using System.Reactive.Linq;
using System.Reactive.Subjects;
using CYTEREN.Domain.Wcf;
using CYTEREN.Domain.WCF.Model;
using CYTEREN.Domain.WCF.Services.Interfaces;
using CYTEREN.Domain.WCF.Wcf;

namespace CYTEREN.Domain.WCF.Services;

/// <summary>
/// The local API as the program registers it. The search and contact resolver services need it when they are
/// created, and the connection API needs them when it is created, so this comes first and the connection API
/// later: <see cref="Open"/> creates it (once) for the host to serve to connected programs over its WCF transport.
/// Until then there is no program to ask: no name, no contacts.
/// </summary>
public sealed class WcfService : IWcfService
{
    private readonly BehaviorSubject<ConnectionApi?> _connectionApi = new(null);

    public ConnectionApi? ConnectionApi => _connectionApi.Value;

    public IObservable<bool> IsOutlookConnectedChanged =>
        _connectionApi.Select(api => api?.IsOutlookConnectedChanged ?? Observable.Never<bool>()).Switch();

    public ConnectionApi Open(bool isInterestedInCalendarState)
    {
        lock (_connectionApi)
        {
            if (ConnectionApi is null)
            {
                _connectionApi.OnNext(new WcfConnectionApi(isInterestedInCalendarState));
            }
            return ConnectionApi!;
        }
    }

    public Task<string?> ResolveNumberToNameAsync(string number) =>
        ConnectionApi?.ResolveNumberToNameAsync(number) ?? Task.FromResult<string?>(null);

    public Task<List<UccResolvedContact>?> FindContactsByNameAsync(string searchTerm, CancellationToken cancellationToken) =>
        ConnectionApi?.FindContactsByNameAsync(searchTerm, cancellationToken) ?? Task.FromResult<List<UccResolvedContact>?>(null);
}
