/*
 * OneHub fax API with streams for created, moved and deleted entries and for outgoing fax changes.
 * It also has query, delete, move, send and download calls.
 */
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Fax.Models;

namespace CYTEREN.Domain.Services.Fax;

public interface IOneHubFaxService : IOneHubService
{
    IObservable<OneHubFaxEntry> FaxEntryCreated { get; }

    /// <summary>
    /// Carries the moved entry's id and its target folder as a named tuple.
    /// </summary>
    IObservable<(string FaxEntryId, OneHubFaxFolder TargetFolder)> FaxEntryMoved { get; }

    IObservable<string> FaxEntryDeleted { get; }

    IObservable<OneHubOutgoingFax> OutgoingFaxChanged { get; }

    /// <summary>
    /// Filters by time window, folder and group, sorts by key and direction, and pages by limit and
    /// offset.
    /// </summary>
    Task<List<OneHubFaxEntry>> GetFaxesAsync(DateTime filterFrom, DateTime filterUntil, OneHubFaxFolder faxFolder, OneHubFaxOrderBy orderBy, OneHubOrderDirection orderDirection, string groupId, int limit, int offset);

    Task DeleteFaxEntryAsync(string id);

    Task MoveFaxEntryAsync(string id, OneHubFaxFolder faxFolder);

    Task<string> SendFaxAsync(string faxNumber, string pdfFileName);

    Task<string> DownloadFaxAsync(string id);
}
