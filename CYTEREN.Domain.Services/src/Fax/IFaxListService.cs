/*
 * Fax list loaded by filter, readable as Items or as a change-set stream. Entries are deleted by
 * id or moved to a OneHubFaxFolder.
 */
using DynamicData;
using CYTEREN.Domain.Services.Fax.Models;

namespace CYTEREN.Domain.Services.Fax;

public interface IFaxListService : IDisposable
{
    IObservable<IChangeSet<OneHubFaxEntry>> Connect();

    IEnumerable<OneHubFaxEntry> Items { get; }

    void Load(FaxListFilter listFilter, bool reload);

    Task DeleteEntryAsync(string faxId);

    Task MoveEntryAsync(string faxId, OneHubFaxFolder uciFaxFolder);
}
