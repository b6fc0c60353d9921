/*
 * Wraps a gRPC group client to log on to and off groups, search and fetch groups, and keep a local
 * cache of the user's group memberships. When cacheData is true, some permission changes from the
 * me service reload the whole cache, and service activation opens an event stream that adds,
 * removes or updates cached entries. Cache reads and writes mostly go through ExecuteLockedAsync.
 * A reload, an add event or a remove event pushes a fresh snapshot list to a replay subject.
 * Remote calls run through ExecuteWithRetryAsync, and most public methods log exceptions instead
 * of throwing them.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;

using DynamicData;

using Jalvotro.Onehub.Api.V1.Sfpbx.Group;

using Grpc.Core;

using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Group.Models;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Me.Models;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Group;

/// <summary>
/// The group service.
/// </summary>
public class OneHubGroupService : OneHubService<GroupService.GroupServiceClient>, IOneHubGroupService {
    /// <summary>
    /// Used only to watch permission changes, and only when caching is enabled.
    /// </summary>
    private readonly IOneHubMeService _oneHubMeService;

    /// <summary>
    /// Hides the subject behind AsObservable so subscribers cannot push values themselves.
    /// </summary>
    public IObservable<List<OneHubGroupMembership>> GroupMembershipsChanged => _groupMembershipsChanged.AsObservable();

    /// <summary>
    /// The membership cache. Connect exposes its DynamicData change sets, and the event handlers
    /// and reload edit it.
    /// </summary>
    private readonly SourceList<OneHubGroupMembership> _groupMemberships = new();
    /// <summary>
    /// Buffer size 1: a late subscriber immediately receives the most recent snapshot, if one has
    /// been published.
    /// </summary>
    private readonly ReplaySubject<List<OneHubGroupMembership>> _groupMembershipsChanged = new(1);

    /// <summary>
    /// When false, nothing fills the cache. GetGroupMembershipsAsync then returns an empty list,
    /// TryResolveGroupName returns null, and GetGroupNameAsync always asks the server.
    /// </summary>
    private readonly bool _cacheData;

    public OneHubGroupService(IOneHubConnectionService? oneHubConnectionService = null, IOneHubMeService? oneHubMeService = null, bool cacheData = true) : base(oneHubConnectionService) {
        _oneHubMeService = ValidateUtils.EnsureService(oneHubMeService);
        _cacheData = cacheData;

        // Only a "settings" or "synchronize_with_function_keys" permission with IsChanged set
        // triggers a full reload of memberships.
        if (_cacheData) {
            // Subscribe to permission changes for cache data
            _oneHubMeService.PermissionChanged.Where(permission => permission.Name is "settings" or "synchronize_with_function_keys" && permission.IsChanged).Subscribe(OnPermissionChanged);
        }
    }

    /// <summary>
    /// Subscribers get the current items, then later adds and removes, including the
    /// clear-and-refill batch from a reload.
    /// </summary>
    public IObservable<IChangeSet<OneHubGroupMembership>> Connect() {
        return _groupMemberships.Connect();
    }

    public async Task LogOnAsync(string groupId) {
        // An empty id returns without a server call. Errors below are only logged, so the caller
        // cannot tell whether the logon happened.
        if (string.IsNullOrEmpty(groupId)) {
            // The group id must be defined
            return;
        }

        try {
            var request = new LogOnToGroupRequest {
                GroupId = new() { Id = groupId }
            };

            // ExecuteWithRetryAsync supplies the client and the cancellation token for each
            // attempt.
            await ExecuteWithRetryAsync(async (service, cancelToken) => await service.LogOnToGroupAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception ex) {
            Logger.Error(ex);
        }
    }

    public async Task LogOffAsync(string groupId) {
        // Same contract as LogOnAsync: an empty id is ignored and failures are only logged.
        if (string.IsNullOrEmpty(groupId)) {
            // The group id must be defined
            return;
        }

        try {
            var request = new LogOffFromGroupRequest {
                GroupId = new() { Id = groupId }
            };

            await ExecuteWithRetryAsync(async (service, cancelToken) => await service.LogOffFromGroupAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception ex) {
            Logger.Error(ex);
        }
    }

    public async Task<List<OneHubGroupMembership>> GetGroupMembershipsAsync() {
        // Copies the items while holding the lock, so the caller's list does not change with later
        // cache edits.
        return await ExecuteLockedAsync(() => _groupMemberships.Items.ToList());
    }

    public async Task<List<OneHubGroup>> SearchGroupsAsync(string? searchTerm, params OneHubGroupSearchType[] groupSearchTypes) {
        List<OneHubGroup> groups = [];
        try {
            // A null search term is sent as an empty string. Each search type is cast to the gRPC
            // enum by its underlying value.
            var request = new SearchGroupsRequest {
                SearchTerm = searchTerm ?? string.Empty,
                GroupSearchTypes = { groupSearchTypes.Cast<GroupSearchType>().ToList() }
            };

            var response = await ExecuteWithRetryAsync(async (service, cancelToken) => await service.SearchGroupsAsync(request, cancellationToken: cancelToken).ResponseAsync);
            // A null response, zero groups and an exception all give an empty list, so a failure
            // looks the same as no matches.
            if (response is not { Groups.Count: > 0 }) {
                Logger.Debug("No groups returned");
                return groups;
            }

            groups.AddRange(response.Groups.Select(group => OneHubUtils.ConvertFromGrpcGroup(group)));
        }
        catch (Exception ex) {
            Logger.Error(ex);
        }

        return groups;
    }

    /// <summary>
    /// Try to find group membership in local cache and return name
    /// </summary>
    public string? TryResolveGroupName(string groupId) {
        if (string.IsNullOrEmpty(groupId)) {
            return null;
        }

        try {
            // Locking not needed as we sample the current state
            var groupMembership = _groupMemberships.Items.FirstOrDefault(groupMembership => groupMembership.Id.Equals(groupId));
            return groupMembership?.Name;
        }
        catch (Exception ex) {
            Logger.Error(ex);
            return null;
        }
    }

    public async Task<OneHubGroup?> GetGroupAsync(string groupId) {
        ValidateUtils.EnsureNotNullOrEmpty(groupId);

        try {
            var request = new GetGroupRequest {
                GroupId = new() { Id = groupId }
            };

            var response = await ExecuteWithRetryAsync(async (service, cancelToken) => await service.GetGroupAsync(request, cancellationToken: cancelToken).ResponseAsync);
            // A missing response or group returns null, the same result as an exception.
            if (response?.Group == null) {
                Logger.Debug("No group returned");
                return null;
            }

            return OneHubUtils.ConvertFromGrpcGroup(response.Group);
        }
        catch (Exception ex) {
            Logger.Error(ex);
            return null;
        }
    }

    public async Task<string?> GetGroupNameAsync(string groupId) {
        ValidateUtils.EnsureNotNullOrEmpty(groupId);

        // Cache first: if "g1" is cached, its name comes back with no server call. Otherwise
        // GetGroupAsync is called, which returns null on any failure.
        var groupMembership = await GetCachedGroupMembershipAsync(groupId);
        if (groupMembership != null) {
            return groupMembership.Name;
        }

        // Cached group membership not found, so fetch group
        return (await GetGroupAsync(groupId))?.Name;
    }

    protected override async Task ActivateServiceAsync() {
        // The base activation runs first. The event stream below is only opened when caching is
        // enabled.
        await base.ActivateServiceAsync();

        if (!_cacheData) {
            // We do not cache any data
            return;
        }

        // Subscribe to group events
        SubscribeEvents(async (service, cancellationToken) => {
            // The using declaration disposes the streaming call when the read loop ends or throws.
            using var stream = service.SubscribeGroupEvents(new(), cancellationToken: cancellationToken);
            await foreach (var groupEventResponse in stream.ResponseStream.ReadAllAsync(cancellationToken)) {
                // Each event is awaited before the next one is read, so events are applied in the
                // order they arrive. Unlisted cases are ignored.
                switch (groupEventResponse.GroupEventsCase) {
                    case GroupEventResponse.GroupEventsOneofCase.AddedToGroup:
                        await OnAddedToGroupAsync(groupEventResponse.AddedToGroup);
                        break;
                    case GroupEventResponse.GroupEventsOneofCase.RemovedFromGroup:
                        await OnRemovedFromGroupAsync(groupEventResponse.RemovedFromGroup);
                        break;
                    case GroupEventResponse.GroupEventsOneofCase.GroupNameChanged:
                        await OnGroupNameChangedAsync(groupEventResponse.GroupNameChanged);
                        break;
                    case GroupEventResponse.GroupEventsOneofCase.LoggedOn:
                        await OnLoggedOnAsync(groupEventResponse.LoggedOn);
                        break;
                    case GroupEventResponse.GroupEventsOneofCase.LoggedOff:
                        await OnLoggedOffAsync(groupEventResponse.LoggedOff);
                        break;
                    case GroupEventResponse.GroupEventsOneofCase.VisibilityChanged:
                        await OnGroupVisibilityChangedAsync(groupEventResponse.VisibilityChanged);
                        break;

                }
            }
        });
    }

    protected override async Task CompleteTeardownAsync() {
        await base.CompleteTeardownAsync();
    }

    /// <summary>
    /// This is async void, so the caller never sees its exceptions. CacheGroupMembershipsAsync
    /// catches and logs its own errors.
    /// </summary>
    private async void OnPermissionChanged(OneHubPermission permission) {
        if (permission.Name is "settings" or "synchronize_with_function_keys" && permission.IsChanged) {
            await CacheGroupMembershipsAsync();
        }
    }

    private async Task CacheGroupMembershipsAsync() {
        try {
            // Fetches the complete membership list. The server result replaces the cache instead
            // of being merged into it.
            var groupMembershipsResponse = await ExecuteWithRetryAsync(async (service, cancelToken) => await service.GetGroupMembershipsAsync(new(), cancellationToken: cancelToken).ResponseAsync);
            // The gRPC objects are mapped to models before taking the lock, so the lock covers
            // only the swap.
            var groupMemberships = groupMembershipsResponse.GroupMemberships.Select(groupMembership => new OneHubGroupMembership(groupMembership.GroupId.Id, groupMembership.Name, groupMembership.LoggedOn, groupMembership.Visible, groupMembership.ReadOnly)).ToList();

            await ExecuteLockedAsync(() => {
                // Edit batches Clear and AddRange into one change set, so Connect subscribers see
                // a single replacement.
                _groupMemberships.Edit(list => {
                    list.Clear();
                    list.AddRange(groupMemberships);
                });
            });
            // The snapshot is taken after the lock is released.
            _groupMembershipsChanged.OnNext(_groupMemberships.Items.ToList());
        }
        catch (Exception ex) {
            Logger.Error(ex);
        }
    }

    private async Task OnAddedToGroupAsync(AddedToGroupEvent e) {
        // A single event can carry several memberships. Ids already in the cache are skipped so an
        // entry is not added twice.
        foreach (var groupMembership in e.GroupMemberships) {
            string groupId = groupMembership.GroupId.Id;

            // The lookup and the add each take the lock separately.
            if (await GetCachedGroupMembershipAsync(groupId) is { } existingGroupMembership) {
                continue;
            }

            Logger.Debug($"Added to group of id {groupId}");

            OneHubGroupMembership newGroupMembership = new(groupId, groupMembership.Name, groupMembership.LoggedOn, groupMembership.Visible, groupMembership.ReadOnly);

            await ExecuteLockedAsync(() => _groupMemberships.Add(newGroupMembership));
        }

        // Published once after the loop, even when every membership was skipped.
        _groupMembershipsChanged.OnNext(_groupMemberships.Items.ToList());
    }

    private async Task OnRemovedFromGroupAsync(RemovedFromGroupEvent e) {
        string groupId = e.GroupId.Id;

        Logger.Debug($"Removed from group of id {groupId}");

        // An unknown id is logged as a warning, and neither the cache nor the subject changes.
        var groupMembership = await GetCachedGroupMembershipAsync(groupId);
        if (groupMembership == null) {
            Logger.Warn($"The removal of group of id {groupId} could not be applied");
            return;
        }

        // Removes the exact instance found by the lookup.
        await ExecuteLockedAsync(() => _groupMemberships.Remove(groupMembership));

        _groupMembershipsChanged.OnNext(_groupMemberships.Items.ToList());
    }

    private async Task OnGroupNameChangedAsync(GroupNameChangedEvent e) {
        string groupId = e.GroupId.Id;

        Logger.Debug($"Group name of id {groupId} changed");

        var groupMembership = await GetCachedGroupMembershipAsync(groupId);
        if (groupMembership == null) {
            Logger.Warn($"The group name change of id {groupId} could not be applied");
            return;
        }

        // The cached object is changed in place without the lock, and no snapshot is pushed to
        // GroupMembershipsChanged.
        groupMembership.SetName(e.Name);
    }

    private async Task OnGroupVisibilityChangedAsync(GroupVisibilityChangedEvent e) {
        string groupId = e.GroupId.Id;

        Logger.Debug($"Group visibility of id {groupId} changed");

        var groupMembership = await GetCachedGroupMembershipAsync(groupId);
        if (groupMembership == null) {
            // Logged at debug level, unlike the warnings in the other handlers for an unknown id.
            Logger.Debug($"The group visibility change of id {groupId} could not be applied");
            return;
        }

        // An in-place update like the name change: no lock and no snapshot.
        groupMembership.SetVisible(e.IsVisible);
    }

    private async Task OnLoggedOnAsync(LoggedOnEvent e) {
        string groupId = e.GroupId.Id;

        Logger.Debug($"Logged into group of id {groupId}");

        var groupMembership = await GetCachedGroupMembershipAsync(groupId);
        if (groupMembership == null) {
            Logger.Warn($"The login of group of id {groupId} could not be applied");
            return;
        }

        // Only the cached flag changes. No server call is made and no snapshot is published.
        groupMembership.SetIsLoggedOn(true);
    }

    private async Task OnLoggedOffAsync(LoggedOffEvent e) {
        string groupId = e.GroupId.Id;

        Logger.Debug($"Logged off from group of id {groupId}");

        var groupMembership = await GetCachedGroupMembershipAsync(groupId);
        if (groupMembership == null) {
            Logger.Warn($"The logoff of group of id {groupId} could not be applied");
            return;
        }

        groupMembership.SetIsLoggedOn(false);
    }

    private async Task<OneHubGroupMembership?> GetCachedGroupMembershipAsync(string groupId) {
        // Assigned inside the locked delegate, which ExecuteLockedAsync has finished by the time
        // it is returned.
        OneHubGroupMembership? groupMembership = null;
        await ExecuteLockedAsync(() => {
            try {
                groupMembership = _groupMemberships.Items.FirstOrDefault(groupMembership => groupMembership.Id.Equals(groupId));
            }
            catch (Exception ex) {
                // Errors during the lookup are logged and the method returns null, so callers
                // treat them as a cache miss.
                Logger.Error(ex);
            }
        });
        return groupMembership;
    }
}
