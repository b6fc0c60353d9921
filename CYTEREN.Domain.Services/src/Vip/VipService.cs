/*
 * Keeps an ordered list of VIP user ids, loads it from an XML settings file when the service
 * connection comes up, and clears it when the connection drops. It exposes the list as a stream of
 * user details. Each id is turned into details by the entity factory. If that fails, the id is
 * resolved as another kind of id, rewritten in the list and saved back. Replace reorders the list
 * to match the caller's order and persists it. Edits and saves share one lock, so loading,
 * clearing and rewriting run one at a time.
 */
using System.Reactive;
using System.Reactive.Linq;
using DynamicData;
using NLog;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Common.Models;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.UserIdLookup;
using CYTEREN.Domain.Services.UserIdLookup.Models;
using CYTEREN.Domain.Utils;
using CYTEREN.Utils;
using Tracking = SolvaRia.Utils.Utils.Tracking;

namespace CYTEREN.Domain.Services.Vip;

public class VipService : IVipService
{
    private const string FileName = "vips.xml";
    private const string XmlRoot = "Vips";

    private readonly IOneHubUserIdLookupService _oneHubUserIdLookupService;
    private readonly IEntityDetailsFactory _entityDetailsFactory;
    private readonly Logger _logger = NLogConfigurator.GetLogger4CurrentClass();
    private readonly SourceList<string> _vipUserIds = new();
    private readonly Lock _loadLock = new();

    public VipService(
        IOneHubConnectionService? oneHubConnectionService = null,
        IOneHubUserIdLookupService? oneHubUserIdLookupService = null,
        IEntityDetailsFactory? entityDetailsFactory = null)
    {
        _oneHubUserIdLookupService = ValidateUtils.EnsureService(oneHubUserIdLookupService);
        _entityDetailsFactory = ValidateUtils.EnsureService(entityDetailsFactory);
        oneHubConnectionService = ValidateUtils.EnsureService(oneHubConnectionService);

        // DistinctUntilChanged means repeated status events with the same connected flag do not
        // reload or clear the list again.
        oneHubConnectionService.ServicesConnectionStatusChanged
            .Select(servicesConnectionStatus => servicesConnectionStatus.Connected)
            .DistinctUntilChanged()
            .Subscribe(LoadOrClearVipUserIds);
    }

    public IObservable<IChangeSet<UserDetails>> Connect()
    {
        // Each id is transformed asynchronously into UserDetails, and ids that end up null are
        // filtered out, so subscribers only see resolved users.
        return _vipUserIds
            .Connect()
            .TransformAsync(CreateUserDetailsByIdAsync)
            .Filter(vipUser => vipUser != null);
    }

    public List<string> Vips => _vipUserIds.Items.ToList();

    public void Replace(List<string> userIds)
    {
        using (_loadLock.EnterScope())
        {
            // Edit batches all removals, inserts and moves into a single change set for
            // subscribers.
            _vipUserIds.Edit(innerList =>
            {
                var filterSet = new HashSet<string>(userIds);

                // remove entries not in new user id list
                for (var i = innerList.Count - 1; i >= 0; i--)
                {
                    // Iterating backwards keeps the indices of unvisited items valid after
                    // RemoveAt.
                    if (!filterSet.Contains(innerList[i]))
                    {
                        innerList.RemoveAt(i);
                    }
                }

                // sort and insert remaining entries
                for (var i = 0; i < userIds.Count; i++)
                {
                    var userId = userIds[i];
                    var oldIndex = innerList.IndexOf(userId);

                    // Example: list [a,b,c] with userIds [c,a,d] first drops b to give [a,c], then
                    // moves c to index 0 to give [c,a], leaves a in place, and inserts d at index
                    // 2 to give [c,a,d].
                    if (oldIndex == -1)
                    {
                        innerList.Insert(i, userId);
                    }
                    else if (oldIndex != i)
                    {
                        innerList.Move(oldIndex, i);
                    }
                }
            });

            // Saving while still holding the lock keeps the file in step with the list just
            // edited.
            SaveVips();
        }
    }

    private async Task<UserDetails?> CreateUserDetailsByIdAsync(string userId)
    {
        // The stored id is tried as is first; resolution below runs only when the factory returns
        // null.
        var userDetails = await _entityDetailsFactory.CreateUserDetailsByUserIdAsync(userId); // works with userId
        if (userDetails != null)
        {
            return userDetails;
        }

        // make into oneHub user id ...
        var mappedUserId = await ResolveUserIdAsync(userId);
        // An unresolvable id stays in the list, but the null result is dropped by the filter in
        // Connect.
        if (mappedUserId == null)
        {
            return null;
        }

        // ... and update stored vip
        ReplaceVip(userId, mappedUserId);

        return await _entityDetailsFactory.CreateUserDetailsByUserIdAsync(mappedUserId); // works with oneHubUserId
    }

    private async Task<string?> ResolveUserIdAsync(string id)
    {
        OneHubUserIds? oneHubUserIds;
        // A GUID-shaped id is looked up by user id, taking the oneHub id from the result, then by
        // oneHub id, taking the user id; empty results fall through to null.
        if (Guid.TryParse(id, out var guid)) // may be ava user id or oneHub user id
        {
            // try as ava user id
            oneHubUserIds = await _oneHubUserIdLookupService.GetUserIdsFromUserId(id);
            if (!string.IsNullOrEmpty(oneHubUserIds?.OneHubUserId))
            {
                return oneHubUserIds.OneHubUserId;
            }

            // try as oneHub user id
            oneHubUserIds = await _oneHubUserIdLookupService.GetUserIdsFromOneHubUserId(id);
            if (!string.IsNullOrEmpty(oneHubUserIds?.UserId))
            {
                return oneHubUserIds.UserId;
            }

            return null; // did not work at all
        }

        // definitely ava account id
        oneHubUserIds = await _oneHubUserIdLookupService.GetUserIdsFromAccountId(id);

        // prefer oneHub user id
        if (!string.IsNullOrEmpty(oneHubUserIds?.OneHubUserId))
        {
            return oneHubUserIds.OneHubUserId;
        }

        // For account ids the user id is only used when no oneHub id came back.
        if (!string.IsNullOrEmpty(oneHubUserIds?.UserId))
        {
            return oneHubUserIds.UserId;
        }

        return null;
    }

    private void ReplaceVip(string oldUserId, string newUserId)
    {
        using (_loadLock.EnterScope())
        {
            // The old id is swapped for the new one by value under the same lock, and the list is
            // then saved.
            _vipUserIds.Replace(oldUserId, newUserId);
            SaveVips();
        }
    }

    private void SaveVips()
    {
        // Writes the whole list in its current order; only Replace and ReplaceVip call this, so
        // load and clear never rewrite the file.
        var settingsPath = CommonUtils.GetCombinedSettingsPath(FileName);
        var vips = _vipUserIds.Items.ToList();
        _logger.Trace(string.Join(',', vips) ?? "");
        XmlUtils.SaveXmlFile(settingsPath, vips, XmlRoot);
    }

    private void LoadOrClearVipUserIds(bool isConnected)
    {
        using (_loadLock.EnterScope())
        {
            if (isConnected)
            {
                _logger.Debug("Load vip users");
                LoadVipUserIds();
            }
            else
            {
                _logger.Debug("Clear vip users");
                // Only the in-memory list is cleared; the file is kept, so the next connect
                // reloads the stored ids.
                _vipUserIds.Clear();
            }
        }
    }

    private void LoadVipUserIds()
    {
        var settingsPath = CommonUtils.GetCombinedSettingsPath(FileName);
        // Empty ids are dropped, and a null load result leaves the current list untouched.
        var vipUserIds = XmlUtils.LoadXmlFile<List<string>>(settingsPath, null, XmlRoot)
            ?.Where((userId) => !string.IsNullOrEmpty(userId)).ToList();

        if(vipUserIds == null)
        {
            return;
        }

        // Clearing and refilling in one Edit gives subscribers one change set instead of two.
        _vipUserIds.Edit(innerList =>
        {
            innerList.Clear();
            innerList.AddRange(vipUserIds);
        });

        // The tracked count is taken after empty ids are removed.
        Tracking.TrackMetrics("VipCount", $"{vipUserIds.Count}");
    }
}
