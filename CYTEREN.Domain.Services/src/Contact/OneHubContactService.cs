/*
 * Wraps a gRPC contact client to read and change contacts, contact folders and the contact scheme,
 * converting between wire messages and domain models through OneHubUtils. Each public call builds
 * a request, sends it through the base class's ExecuteWithRetryAsync, and on failure logs the
 * error and returns an empty list, null or false instead of throwing. DeleteContactAsync is the
 * exception: it returns any RpcException to the caller. Contact folders are held in a SourceList
 * that subscribers watch through ConnectContactFolders; it is filled on activation when caching is
 * on and cleared on teardown. ContactAdded fires after each successful create.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using DynamicData.Binding;
using Jalvotro.Onehub.Api.V1.Contact;
using Jalvotro.Onehub.Api.V1.Types;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Contact.Models;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Contact;

public class OneHubContactService : OneHubService<ContactService.ContactServiceClient>, IOneHubContactService
{
    public OneHubContactService(IOneHubConnectionService oneHubConnectionService = null, bool cacheData = true)
        : base(oneHubConnectionService)
    {
        _cacheData = cacheData;
    }

    #region Members

    /// <summary>
    /// Folder cache: after CacheFoldersAsync it holds OneHubContactFolder.All first, then the
    /// folders the server returned.
    /// </summary>
    private readonly SourceList<OneHubContactFolder> _contactFolders = new();

    /// <summary>
    /// A buffer size of 1 replays the latest creation signal to subscribers who join after it
    /// fired.
    /// </summary>
    private readonly ReplaySubject<Unit> _contactAdded = new(1);

    /// <summary>
    /// When false, activation skips the folder fetch, so ConnectContactFolders emits nothing until
    /// something else fills the list.
    /// </summary>
    private readonly bool _cacheData;

    #endregion Members

    #region Publics

    public IObservable<Unit> ContactAdded => _contactAdded;

    public IObservable<IChangeSet<OneHubContactFolder>> ConnectContactFolders()
    {
        return _contactFolders.Connect();
    }

    /// <summary>
    /// Every path returns a list, never null: it is empty when the server returns no contacts or
    /// any step throws.
    /// </summary>
    public async Task<List<OneHubContact>?> GetContactsAsync(
        int pageSize,
        int page,
        string searchTerm,
        string contactFolderId,
        OneHubContactDisplayType orderBy,
        OneHubOrderDirection orderDirection)
    {
        var contacts = new List<OneHubContact>();

        try
        {
            // Name, Surname and Company map to their server sort fields, and any other display
            // type sends Unspecified. The direction is cast numerically, so the two enums must
            // keep matching values.
            var request = new GetContactsRequest
            {
                FolderId = OneHubUtils.ConvertToGrpcContactFolderId(contactFolderId),
                OrderBy = orderBy switch
                {
                    OneHubContactDisplayType.Name => ContactOrderBy.FirstName,
                    OneHubContactDisplayType.Surname => ContactOrderBy.LastName,
                    OneHubContactDisplayType.Company => ContactOrderBy.Company,
                    _ => ContactOrderBy.Unspecified
                },
                OrderDirection = (OrderDirection)orderDirection,
                Limit = pageSize,
                Offset = page
            };

            // An empty or null search term leaves the field unset, so the request carries no
            // search filter.
            if (!string.IsNullOrEmpty(searchTerm))
            {
                request.SearchTerm = searchTerm;
            }

            // The request is built once, outside the delegate, so every invocation of the delegate
            // sends the same message.
            var contactsResponse = await ExecuteWithRetryAsync((service, cancelToken)
                => service.GetContactsAsync(request, cancellationToken: cancelToken).ResponseAsync);

            if (contactsResponse is null || contactsResponse.Contacts.Count <= 0)
            {
                Logger.Debug("No contacts returned");
                return contacts;
            }

            contacts.AddRange(contactsResponse.Contacts.Select(OneHubUtils.ConvertFromGrpcContact));
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }

        return contacts;
    }

    public async Task<OneHubContact?> GetContactAsync(string contactId)
    {
        // Argument checks sit outside the try, so a missing id throws to the caller instead of
        // being logged.
        contactId.EnsureNotNullOrEmpty(nameof(contactId));

        try
        {
            var request = new GetContactRequest
            {
                ContactId = new ContactId
                {
                    Id = contactId
                }
            };

            var contactsResponse = await ExecuteWithRetryAsync((service, cancelToken)
                => service.GetContactAsync(request, cancellationToken: cancelToken).ResponseAsync);

            // A missing contact in the response returns null, the same result as a failed call, so
            // callers cannot tell the two apart.
            if (contactsResponse?.Contact is null)
            {
                Logger.Debug("Contact");
                return null;
            }

            return OneHubUtils.ConvertFromGrpcContact(contactsResponse.Contact);
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }

        return null;
    }

    /// <summary>
    /// Also feeds CacheFoldersAsync. An empty result means either no folders or an error that was
    /// only logged.
    /// </summary>
    public async Task<List<OneHubContactFolder>> GetFoldersAsync()
    {
        var folders = new List<OneHubContactFolder>();

        try
        {
            var response = await ExecuteWithRetryAsync((service, cancelToken)
                => service.GetFoldersAsync(new Empty(), cancellationToken: cancelToken).ResponseAsync);

            if (response is null || response.Folders.Count <= 0)
            {
                Logger.Debug("No tags returned");
                return folders;
            }

            folders.AddRange(response.Folders.Select(OneHubUtils.ConvertFromGrpcContactFolder));
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }

        return folders;
    }

    public async Task<OneHubContactScheme?> GetSchemeAsync()
    {
        try
        {
            var response = await ExecuteWithRetryAsync((service, cancelToken)
                => service.GetSchemeAsync(new Empty(), cancellationToken: cancelToken).ResponseAsync);

            if (response is null)
            {
                Logger.Debug("Response was null");
                return null;
            }

            // The scheme combines one summary block, the ordered detail blocks and one
            // phone-numbers block, each converted separately.
            return new OneHubContactScheme(
                OneHubUtils.ConvertFromGrpcContactBlock(response.SummaryBlock),
                response.DetailBlocks.Select(OneHubUtils.ConvertFromGrpcContactBlock).ToList(),
                OneHubUtils.ConvertFromGrpcContactBlock(response.PhoneNumbersBlock)
            );
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }

        return null;
    }

    /// <summary>
    /// Both arguments are validated before the try and throw on failure. The server's response is
    /// ignored, and true only means the call completed without an exception.
    /// </summary>
    public async Task<bool> CreateContactAsync(List<OneHubContactBlock> contactBlocks, string contactFolderId)
    {
        contactBlocks.EnsureNotNullOrEmpty(nameof(contactBlocks));
        contactFolderId.EnsureNotNullOrEmpty(nameof(contactFolderId));

        try
        {
            var request = new CreateContactRequest
            {
                Blocks = { contactBlocks.Select(OneHubUtils.ConvertToGrpcContactBlock) },
                FolderId = OneHubUtils.ConvertToGrpcContactFolderId(contactFolderId),
            };

            await ExecuteWithRetryAsync((service, cancelToken)
                => service.CreateContactAsync(request, cancellationToken: cancelToken).ResponseAsync);

            // Reached only after the call succeeds. A throwing call skips the signal and returns
            // false.
            _contactAdded.OnNext(Unit.Default);

            return true;
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }

        return false;
    }

    public async Task<bool> UpdateContactAsync(OneHubContact contact)
    {
        contact.EnsureNotNull(nameof(contact));

        try
        {
            var request = new UpdateContactRequest
            {
                Contact = new Jalvotro.Onehub.Api.V1.Contact.Contact
                {
                    ContactId = new ContactId
                    {
                        Id = contact.Id
                    },
                    InternalNumber = contact.InternalNumber,
                    ExternalNumber = contact.ExternalNumber,
                    Blocks = { contact.ContactBlocks.Select(OneHubUtils.ConvertToGrpcContactBlock) },
                    Folder = OneHubUtils.ConvertToGrpcContactFolder(contact.ContactFolder)
                },
            };

            // UserId is set only when present, so contacts without a user leave the field unset.
            if (!string.IsNullOrEmpty(contact.UserId))
            {
                request.Contact.UserId = OneHubUtils.ConvertToGrpcUserId(contact.UserId);
            }

            await ExecuteWithRetryAsync((service, cancelToken)
                => service.UpdateContactAsync(request, cancellationToken: cancelToken).ResponseAsync);

            return true;
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }

        return false;
    }

    /// <summary>
    /// Null means success or a non-RPC failure, which is only logged. An RpcException is logged at
    /// Debug level and returned so the caller can inspect its status.
    /// </summary>
    public async Task<RpcException?> DeleteContactAsync(string contactId)
    {
        contactId.EnsureNotNullOrEmpty(nameof(contactId));

        try
        {
            var request = new DeleteContactRequest
            {
                ContactId = new ContactId
                {
                    Id = contactId
                }
            };

            await ExecuteWithRetryAsync((service, cancelToken)
                => service.DeleteContactAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (RpcException rpcException)
        {
            Logger.Debug(rpcException);
            return rpcException;
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }

        return null;
    }

    #endregion Publics

    #region Overrides

    /// <summary>
    /// Folders are fetched only after the base activation has completed.
    /// </summary>
    protected override async Task ActivateServiceAsync()
    {
        await base.ActivateServiceAsync();

        if (_cacheData)
        {
            await CacheFoldersAsync();
        }
    }

    /// <summary>
    /// The cache is cleared before the base teardown runs, so subscribers see the folders removed.
    /// </summary>
    protected override Task CompleteTeardownAsync()
    {
        _contactFolders.Clear();

        return base.CompleteTeardownAsync();
    }

    #endregion Overrides

    #region Helper

    /// <summary>
    /// Removes every entry except the first, then appends the fresh folders. First run: Add gives
    /// [All], nothing is removed, and [All, F1, F2] results. Rerun on [All, F1, F2]: Add gives
    /// [All, F1, F2, All], RemoveRange(1, 3) leaves [All], and the new folders are appended.
    /// Subscribers receive two change sets per run.
    /// </summary>
    private async Task CacheFoldersAsync()
    {
        var contactFolders = await GetFoldersAsync();

        _contactFolders.Add(OneHubContactFolder.All);
        _contactFolders.Edit(innerList =>
        {
            if (innerList.Count > 1)
            {
                innerList.RemoveRange(1, innerList.Count - 1);
            }

            innerList.AddRange(contactFolders);
        });
    }

    #endregion Helper
}
