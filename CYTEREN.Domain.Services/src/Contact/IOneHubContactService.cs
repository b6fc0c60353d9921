/*
 * Declares OneHub contact access: folders as a change-set stream, paged and searchable contact
 * queries, the contact scheme, and create, update and delete calls.
 */
using System.Reactive;
using DynamicData;
using Grpc.Core;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Contact.Models;

namespace CYTEREN.Domain.Services.Contact;

public interface IOneHubContactService : IOneHubService
{
    IObservable<IChangeSet<OneHubContactFolder>> ConnectContactFolders();

    /// <summary>
    /// Pages by page size and page number, not by offset. Search and folder are optional, and
    /// results default to name order, ascending.
    /// </summary>
    Task<List<OneHubContact>> GetContactsAsync(int pageSize, int page, string searchTerm = "", string contactFolderId = "", OneHubContactDisplayType orderBy = OneHubContactDisplayType.Name, OneHubOrderDirection orderDirection = OneHubOrderDirection.Ascending);

    Task<OneHubContact> GetContactAsync(string contactId);

    Task<List<OneHubContactFolder>> GetFoldersAsync();

    Task<OneHubContactScheme> GetSchemeAsync();

    Task<bool> CreateContactAsync(List<OneHubContactBlock> contactBlocks, string contactFolderId);

    Task<bool> UpdateContactAsync(OneHubContact contact);

    /// <summary>
    /// Returns an RpcException instead of a bool, unlike create and update.
    /// </summary>
    Task<RpcException> DeleteContactAsync(string contactId);

    /// <summary>
    /// Emits Unit, so it signals that a contact was added without carrying the contact.
    /// </summary>
    IObservable<Unit> ContactAdded { get; }
}
