// OneHub server stand-in: people and how to reach them: User, Me, Group, Presence, Contact and Favorite services,
// over the seed's accounts, groups, contacts and each account's own settings.
using System.Security.Cryptography;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Jalvotro.Onehub.Api.V1.Call;
using Jalvotro.Onehub.Api.V1.Contact;
using Jalvotro.Onehub.Api.V1.Favorite;
using Jalvotro.Onehub.Api.V1.Me;
using Jalvotro.Onehub.Api.V1.Presence;
using Jalvotro.Onehub.Api.V1.Sfpbx.Group;
using Jalvotro.Onehub.Api.V1.Types;
using Jalvotro.Onehub.Api.V1.User;
using static OneHub.StandIn.OneHubState;

namespace OneHub.StandIn;

public sealed class UserServer(OneHubState state) : UserService.UserServiceBase
{
    public override Task<GetUserResponse> GetUser(GetUserRequest request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetUserResponse { User = state.Account(request.UserId.Id).User });

    public override Task<GetUsersResponse> GetUsers(GetUsersRequest request, ServerCallContext context) => state.ReplyAsync(() =>
        new GetUsersResponse
        {
            Users =
            {
                Page(state.Accounts.Select(a => a.User), request.OrderBy switch
                {
                    UserOrderBy.FirstName => u => u.FirstName,
                    UserOrderBy.LastName => u => u.LastName,
                    _ => null
                }, request.OrderDirection, request.Offset, request.Limit)
            }
        });

    /// <summary>Matches the term in the fields the search types name (the name when none is given).</summary>
    public override Task<SearchUsersResponse> SearchUsers(SearchUsersRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var types = request.UserSearchTypes.Count > 0 ? request.UserSearchTypes.ToList() : [UserSearchType.Name];
        return new SearchUsersResponse
        {
            Users =
            {
                state.Accounts.Where(a => types.Any(t => t switch
                {
                    UserSearchType.Name => Has(Name(a.User), request.SearchTerm),
                    UserSearchType.Email => Has(a.User.Email, request.SearchTerm),
                    UserSearchType.PhoneNumber => a.User.PhoneNumbers.Any(n => Has(Number(n), request.SearchTerm) || Reaches(request.SearchTerm, n)),
                    UserSearchType.ChatId => a.ChatId != "" && Has(a.ChatId, request.SearchTerm),
                    UserSearchType.UserId => a.User.UserId.Id == request.SearchTerm,
                    _ => false
                })).Select(a => a.User)
            }
        };
    });

    public override Task GetAvatar(GetAvatarRequest request, IServerStreamWriter<GetAvatarResponse> responseStream, ServerCallContext context) =>
        state.Download("avatar:" + request.UserId.Id, responseStream, chunk => new GetAvatarResponse { AvatarChunk = chunk });

    public override Task SubscribeUserEvents(Empty request, IServerStreamWriter<UserEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream);
}

public sealed class MeServer(OneHubState state) : MeService.MeServiceBase
{
    public override Task<GetUserResponse> GetUser(Empty request, ServerCallContext context) => state.ReplyAsync(() => new GetUserResponse { User = Me(context).User });

    public override Task<GetPhonesResponse> GetPhones(Empty request, ServerCallContext context) => state.ReplyAsync(() => new GetPhonesResponse { Phones = { Me(context).Phones } });

    public override Task<GetPrimaryPhoneResponse> GetPrimaryPhone(Empty request, ServerCallContext context) => state.ReplyAsync(() =>
        new GetPrimaryPhoneResponse { Phone = Phone(Me(context), Me(context).PrimaryPhoneId) });

    public override Task<GetSignalingPhoneNumbersResponse> GetSignalingPhoneNumbers(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetSignalingPhoneNumbersResponse { SignalingPhoneNumbers = { Me(context).SignalingPhoneNumbers } });

    public override Task<GetPhoneNumbersConfigResponse> GetPhoneNumbersConfig(Empty request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var me = Me(context);
        return new GetPhoneNumbersConfigResponse
        {
            InternalPhoneNumber = me.User.PhoneNumbers.FirstOrDefault(n => n.PhoneNumberId.Id == me.User.PrimaryInternalPhoneNumberId?.Id),
            ExternalPhoneNumber = me.User.PhoneNumbers.FirstOrDefault(n => n.PhoneNumberId.Id == me.User.PrimaryExternalPhoneNumberId?.Id),
            SignalingPhoneNumber = me.SignalingPhoneNumbers.FirstOrDefault(n => n.PhoneNumber.PhoneNumberId.Id == me.SignalingPhoneNumberId)
        };
    });

    public override Task<CheckLoginPermissionResponse> CheckLoginPermission(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => new CheckLoginPermissionResponse { HasPermission = !Me(context).LoginDenied });

    public override Task<GetPermissionsResponse> GetPermissions(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetPermissionsResponse { Permissions = { Me(context).Permissions } });

    /// <summary>The stand-in has no one to ask: a requested permission is granted.</summary>
    public override Task<Empty> RequestPermission(RequestPermissionRequest request, ServerCallContext context) => Change(context, me =>
    {
        if (!me.Permissions.Contains(request.Permission)) me.Permissions.Add(request.Permission);
        return new MeEventResponse { PermissionChanged = new() { Permission = request.Permission, Granted = true } };
    });

    public override Task<Empty> SetPrimaryPhone(SetPrimaryPhoneRequest request, ServerCallContext context) => Change(context, me =>
    {
        var phone = Phone(me, request.PhoneId.Id);
        me.PrimaryPhoneId = phone.PhoneId.Id;
        return new MeEventResponse { PrimaryPhoneChanged = new() { Phone = phone } };
    });

    public override Task<Empty> SetSignalingPhoneNumber(SetSignalingPhoneNumberRequest request, ServerCallContext context) => Change(context, me =>
    {
        var number = me.SignalingPhoneNumbers.FirstOrDefault(n => n.PhoneNumber.PhoneNumberId.Id == request.PhoneNumberId.Id) ?? throw NotFound("signaling number " + request.PhoneNumberId.Id);
        if (number.ReadOnly) throw Invalid("signaling number is read-only");
        me.SignalingPhoneNumberId = request.PhoneNumberId.Id;
        return new MeEventResponse { SignalingPhoneNumberChanged = new() { PhoneNumberId = request.PhoneNumberId } };
    });

    public override async Task<Empty> UpdateAvatar(IAsyncStreamReader<UpdateAvatarRequest> requestStream, ServerCallContext context)
    {
        var data = new MemoryStream();
        await foreach (var request in requestStream.ReadAllAsync()) request.AvatarChunk.Data.WriteTo(data);
        return SetAvatar(context, data.Length == 0 ? null : data.ToArray());
    }

    public override Task<Empty> DeleteAvatar(Empty request, ServerCallContext context) => Task.FromResult(SetAvatar(context, null));

    private Empty SetAvatar(ServerCallContext context, byte[]? data) => state.Change(() =>
    {
        var me = Me(context);
        var hash = data == null ? "" : Convert.ToHexStringLower(SHA1.HashData(data));
        if (data == null) state.Files.Remove("avatar:" + me.User.UserId.Id);
        else state.Files["avatar:" + me.User.UserId.Id] = data;
        me.User.AvatarHash = hash;
        state.Publish(me, new MeEventResponse { AvatarChanged = new() { AvatarHash = hash } });
        state.PublishAll(new UserEventResponse { UserAvatarChanged = new() { UserId = me.User.UserId, AvatarHash = hash } });
    });

    public override Task<Empty> SetDoNotDisturb(SetDoNotDisturbRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        me.DoNotDisturb = request.Enabled;
        state.PublishPresence(me.User.UserId.Id, new PresenceEventResponse { DoNotDisturbStatusChanged = new() { UserId = me.User.UserId, DndEnabled = request.Enabled } });
    });

    public override Task<Empty> SetChatPresenceMessage(SetChatPresenceMessageRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        me.ChatStateMessage = request.Message;
        state.PublishPresence(me.User.UserId.Id, new PresenceEventResponse { ChatStateMessageChanged = new() { UserId = me.User.UserId, ChatStateMessage = request.Message } });
    });

    public override Task<GetCallWaitingIndicationResponse> GetCallWaitingIndication(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetCallWaitingIndicationResponse { Enabled = Me(context).CallWaitingIndication });

    public override Task<Empty> SetCallWaitingIndication(SetCallWaitingIndicationRequest request, ServerCallContext context) =>
        state.ChangeAsync(() => Me(context).CallWaitingIndication = request.Enabled);

    public override Task SubscribeMeEvents(Empty request, IServerStreamWriter<MeEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream);

    private Task<Empty> Change(ServerCallContext context, Func<Account, MeEventResponse> change) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        state.Publish(me, change(me));
    });

    private static Phone Phone(Account me, string id) => me.Phones.FirstOrDefault(p => p.PhoneId.Id == id) ?? throw NotFound("phone " + id);
}

public sealed class GroupServer(OneHubState state) : GroupService.GroupServiceBase
{
    public override Task<GroupMembershipsResponse> GetGroupMemberships(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => new GroupMembershipsResponse { GroupMemberships = { Me(context).GroupMemberships } });

    public override Task<GroupResponse> GetGroup(GetGroupRequest request, ServerCallContext context) => state.ReplyAsync(() =>
        new GroupResponse { Group = state.Seed.Groups.FirstOrDefault(g => g.GroupId.Id == request.GroupId.Id) ?? throw NotFound("group " + request.GroupId.Id) });

    public override Task<SearchGroupsResponse> SearchGroups(SearchGroupsRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var types = request.GroupSearchTypes.Count > 0 ? request.GroupSearchTypes.ToList() : [GroupSearchType.Name];
        return new SearchGroupsResponse
        {
            Groups =
            {
                state.Seed.Groups.Where(g => types.Contains(GroupSearchType.Name) && Has(g.Name, request.SearchTerm)
                                             || types.Contains(GroupSearchType.PhoneNumber) && g.PhoneNumbers.Any(n => Has(Number(n), request.SearchTerm)))
            }
        };
    });

    public override Task<Empty> LogOnToGroup(LogOnToGroupRequest request, ServerCallContext context) => Log(context, request.GroupId, true);

    public override Task<Empty> LogOffFromGroup(LogOffFromGroupRequest request, ServerCallContext context) => Log(context, request.GroupId, false);

    private Task<Empty> Log(ServerCallContext context, GroupId id, bool on) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        var membership = me.GroupMemberships.FirstOrDefault(m => m.GroupId.Id == id.Id) ?? throw NotFound("membership in group " + id.Id);
        if (membership.ReadOnly) throw Invalid("membership is read-only");
        membership.LoggedOn = on;
        state.Publish(me, on ? new GroupEventResponse { LoggedOn = new() { GroupId = id } } : new GroupEventResponse { LoggedOff = new() { GroupId = id } });
    });

    /// <summary>The stream starts with the account's current memberships (one AddedToGroup), then every change.</summary>
    public override Task SubscribeGroupEvents(Empty request, IServerStreamWriter<GroupEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream, () => [new GroupEventResponse { AddedToGroup = new() { GroupMemberships = { Me(context).GroupMemberships } } }]);
}

/// <summary>
/// Presence of users (from their calls, chat state, do-not-disturb and redirects) and groups (ringing group calls,
/// group redirects). Events about a user or group go to those who subscribed to it.
/// </summary>
public sealed class PresenceServer(OneHubState state) : PresenceService.PresenceServiceBase
{
    public override Task<SubscribePresenceStatesResponse> SubscribePresenceStates(SubscribePresenceStatesRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var me = Me(context);
        var response = new SubscribePresenceStatesResponse();
        foreach (var id in Ids(request.UserIdList, request.GroupIdList))
        {
            var presence = State(id, request.PresenceIdsCase == SubscribePresenceStatesRequest.PresenceIdsOneofCase.UserIdList);
            if (!me.PresenceSubscriptions.Contains(id)) me.PresenceSubscriptions.Add(id);
            if (request.ReturnPresenceStates) response.PresenceStates.Add(presence);
            else state.Publish(me, new PresenceEventResponse { PresenceStateSubscribed = new() { PresenceState = presence } });
        }

        return response;
    });

    public override Task<Empty> UnsubscribePresenceStates(UnsubscribePresenceStatesRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        var users = request.PresenceIdsCase == UnsubscribePresenceStatesRequest.PresenceIdsOneofCase.UserIdList;
        foreach (var id in Ids(request.UserIdList, request.GroupIdList).Where(me.PresenceSubscriptions.Remove))
            state.Publish(me, new PresenceEventResponse
            {
                PresenceStateUnsubscribed = users ? new() { UserId = new UserId { Id = id } } : new() { GroupId = new GroupId { Id = id } }
            });
    });

    public override Task<GetPresenceDetailsResponse> GetPresenceDetails(GetPresenceDetailsRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var user = request.TargetCase == GetPresenceDetailsRequest.TargetOneofCase.UserId;
        if (user) state.Account(request.UserId.Id);
        if (request.PresenceDetailType == PresenceDetailType.Redirect)
            return new GetPresenceDetailsResponse { RedirectDetails = new() { Redirects = { Redirects(user ? request.UserId.Id : null, user ? null : request.GroupId.Id) } } };
        var legs = state.Legs.Where(l => user ? l.UserId == request.UserId.Id : l.Call.GroupId.Id == request.GroupId.Id);
        return new GetPresenceDetailsResponse
        {
            TelephonyDetails = new()
            {
                TelephonyDetails_ =
                {
                    legs.Select(l => new TelephonyDetail
                    {
                        Description = l.Call.RemoteParticipant.Name, Number = l.Call.RemoteParticipant.Number, CallState = l.Call.CallState,
                        Duration = Duration.FromTimeSpan(DateTime.UtcNow - l.StartTime.ToDateTime())
                    })
                }
            }
        };
    });

    public override Task SubscribePresenceEvents(Empty request, IServerStreamWriter<PresenceEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream);

    private static IEnumerable<string> Ids(UserIdList? users, GroupIdList? groups) =>
        users?.UserIds.Select(u => u.Id) ?? groups?.GroupIds.Select(g => g.Id) ?? [];

    private PresenceState State(string id, bool user)
    {
        if (!user)
        {
            var group = state.Seed.Groups.FirstOrDefault(g => g.GroupId.Id == id) ?? throw NotFound("group " + id);
            return new PresenceState
            {
                GroupPresenceState = new()
                {
                    GroupId = group.GroupId,
                    TelephonyState = state.GroupTelephonyState(id),
                    RedirectEnabled = Redirects(null, id).Any(r => r.Enabled)
                }
            };
        }

        var account = state.Account(id);
        return new PresenceState
        {
            UserPresenceState = new()
            {
                UserId = account.User.UserId, TelephonyState = account.TelephonyState, ChatState = account.ChatState, ChatStateMessage = account.ChatStateMessage,
                DndEnabled = account.DoNotDisturb, RedirectEnabled = Redirects(id, null).Any(r => r.Enabled)
            }
        };
    }

    private IEnumerable<Redirect> Redirects(string? userId, string? groupId) => state.Accounts
        .Where(a => userId == null || a.User.UserId.Id == userId)
        .SelectMany(a => a.Redirects.Select(r => r.Redirect))
        .Where(r => groupId == null ? r.GroupId.Id == "" : r.GroupId.Id == groupId);
}

/// <summary>The address book: contacts in folders, searched, ordered and paged; created, changed and deleted where allowed.</summary>
public sealed class ContactServer(OneHubState state) : ContactService.ContactServiceBase
{
    public override Task<GetContactsResponse> GetContacts(GetContactsRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var found = state.Seed.Contacts.Where(c => (request.FolderId == null || request.FolderId.Id == "" || c.Folder.FolderId.Id == request.FolderId.Id)
                                                   && (Has(c.InternalNumber + " " + c.ExternalNumber, request.SearchTerm)
                                                       || c.Blocks.SelectMany(b => b.Attributes).Any(a => Has(a.Value, request.SearchTerm)))).ToList();
        Func<Contact, IComparable?>? key = request.OrderBy switch
        {
            ContactOrderBy.FirstName => c => Attribute(c, ContactDisplayKey.Name),
            ContactOrderBy.LastName => c => Attribute(c, ContactDisplayKey.Surname),
            ContactOrderBy.Company => c => Attribute(c, ContactDisplayKey.Company),
            _ => null
        };
        return new GetContactsResponse { TotalCount = found.Count, Contacts = { Page(found, key, request.OrderDirection, request.Offset, request.Limit) } };
    });

    public override Task<GetContactResponse> GetContact(GetContactRequest request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetContactResponse { Contact = Find(request.ContactId) });

    public override Task<Empty> CreateContact(CreateContactRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var folder = state.Seed.ContactFolders.FirstOrDefault(f => f.FolderId.Id == request.FolderId?.Id) ?? throw NotFound("folder " + request.FolderId?.Id);
        if (!folder.IsWritable) throw Invalid("folder is read-only");
        var contact = new Contact { ContactId = new ContactId { Id = NewId() }, Folder = folder.Clone(), IsEditable = true, IsDeletable = true, Blocks = { request.Blocks } };
        Numbers(contact);
        state.Seed.Contacts.Add(contact);
    });

    public override Task<Empty> UpdateContact(UpdateContactRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var contact = Find(request.Contact.ContactId);
        if (!contact.IsEditable) throw Invalid("contact is read-only");
        contact.Blocks.Clear();
        contact.Blocks.Add(request.Contact.Blocks);
        Numbers(contact);
    });

    public override Task<Empty> DeleteContact(DeleteContactRequest request, ServerCallContext context) => state.ChangeAsync(() =>
    {
        var contact = Find(request.ContactId);
        if (!contact.IsDeletable) throw Invalid("contact can't be deleted");
        state.Seed.Contacts.Remove(contact);
    });

    public override Task<GetSchemeResponse> GetScheme(Empty request, ServerCallContext context) => state.ReplyAsync(() => state.Seed.ContactScheme);

    public override Task<GetFoldersResponse> GetFolders(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetFoldersResponse { Folders = { state.Seed.ContactFolders } });

    private Contact Find(ContactId id) => state.Seed.Contacts.FirstOrDefault(c => c.ContactId.Id == id.Id) ?? throw NotFound("contact " + id.Id);

    private static string Attribute(Contact contact, ContactDisplayKey key) =>
        contact.Blocks.SelectMany(b => b.Attributes).FirstOrDefault(a => a.DisplayKey == key)?.Value ?? "";

    /// <summary>The contact's external number follows its first phone number attribute.</summary>
    private static void Numbers(Contact contact) => contact.ExternalNumber = contact.Blocks.SelectMany(b => b.Attributes)
        .FirstOrDefault(a => a.DisplayKey is >= ContactDisplayKey.PhoneNumber and <= ContactDisplayKey.MobilePhoneNumber && a.Value != "")?.Value ?? "";
}

/// <summary>
/// The account's favorites, in groups. The stream starts with all of them (FavoritesReplaced); every change follows
/// as its event. Favorites of a user or group are sent with the full user or group.
/// </summary>
public sealed class FavoriteServer(OneHubState state) : FavoriteService.FavoriteServiceBase
{
    public override Task<Empty> CreateFavorite(CreateFavoriteRequest request, ServerCallContext context) => Change(context, me =>
    {
        var group = Group(me, request.FavoriteGroupId);
        var favorite = New(request.NewFavorite);
        group.Favorites.Add(favorite);
        return new FavoriteEventResponse { FavoriteCreated = new() { Favorite = Resolve(favorite), FavoriteGroupId = group.FavoriteGroupId } };
    });

    public override Task<Empty> CreateFavoriteGroup(CreateFavoriteGroupRequest request, ServerCallContext context) => Change(context, me =>
    {
        var group = new FavoriteGroup { FavoriteGroupId = new FavoriteGroupId { Id = NewId() }, Name = request.Name, Position = request.Position, Favorites = { request.Favorites.Select(New) } };
        me.FavoriteGroups.Add(group);
        return new FavoriteEventResponse { FavoriteGroupCreated = new() { FavoriteGroups = { Resolve(group) } } };
    });

    public override Task<Empty> RenameFavorite(RenameFavoriteRequest request, ServerCallContext context) => Change(context, me =>
    {
        Favorite(me, request.FavoriteId).Favorite.Name = request.Name;
        return new FavoriteEventResponse { FavoriteNameChanged = new() { FavoriteId = request.FavoriteId, Name = request.Name } };
    });

    public override Task<Empty> RenameFavoriteGroup(RenameFavoriteGroupRequest request, ServerCallContext context) => Change(context, me =>
    {
        Group(me, request.FavoriteGroupId).Name = request.Name;
        return new FavoriteEventResponse { FavoriteGroupNameChanged = new() { FavoriteGroupId = request.FavoriteGroupId, Name = request.Name } };
    });

    /// <summary>
    /// Moves a favorite to a position, in its group (a position change) or in another (told as the favorite deleted
    /// and created in the new group, since a client applies a position change inside the group it has cached).
    /// </summary>
    public override Task<Empty> MoveFavorite(MoveFavoriteRequest request, ServerCallContext context) => Change(context, me =>
    {
        var (group, favorite) = Favorite(me, request.FavoriteId);
        if (request.NewPositionCase == MoveFavoriteRequest.NewPositionOneofCase.GroupPosition)
        {
            var target = Group(me, request.GroupPosition.FavoriteGroupId);
            favorite.Position = request.GroupPosition.Position;
            if (target != group)
            {
                group.Favorites.Remove(favorite);
                target.Favorites.Add(favorite);
                state.Publish(me, new FavoriteEventResponse { FavoriteDeleted = new() { FavoriteId = request.FavoriteId } });
                return new FavoriteEventResponse { FavoriteCreated = new() { Favorite = Resolve(favorite), FavoriteGroupId = target.FavoriteGroupId } };
            }
        }
        else favorite.Position = request.Position;

        return new FavoriteEventResponse { FavoritePositionChanged = new() { FavoriteId = request.FavoriteId, FavoriteGroupId = group.FavoriteGroupId, Position = favorite.Position } };
    });

    public override Task<Empty> MoveFavoriteGroup(MoveFavoriteGroupRequest request, ServerCallContext context) => Change(context, me =>
    {
        Group(me, request.FavoriteGroupId).Position = request.Position;
        return new FavoriteEventResponse { FavoriteGroupPositionChanged = new() { FavoriteGroupId = request.FavoriteGroupId, Position = request.Position } };
    });

    public override Task<Empty> DeleteFavorite(DeleteFavoriteRequest request, ServerCallContext context) => Change(context, me =>
    {
        var (group, favorite) = Favorite(me, request.FavoriteId);
        group.Favorites.Remove(favorite);
        return new FavoriteEventResponse { FavoriteDeleted = new() { FavoriteId = request.FavoriteId } };
    });

    public override Task<Empty> DeleteFavoriteGroup(DeleteFavoriteGroupRequest request, ServerCallContext context) => Change(context, me =>
    {
        me.FavoriteGroups.Remove(Group(me, request.FavoriteGroupId));
        return new FavoriteEventResponse { FavoriteGroupDeleted = new() { FavoriteGroupId = request.FavoriteGroupId } };
    });

    public override Task SubscribeFavoritesEvents(Empty request, IServerStreamWriter<FavoriteEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream, () => [new FavoriteEventResponse { FavoritesReplaced = new() { FavoriteGroups = { Me(context).FavoriteGroups.Select(Resolve) } } }]);

    private Task<Empty> Change(ServerCallContext context, Func<Account, FavoriteEventResponse> change) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        state.Publish(me, change(me));
    });

    private static Favorite New(NewFavorite favorite) => new()
    {
        FavoriteId = new FavoriteId { Id = NewId() }, Name = favorite.Name, Position = favorite.Position,
        FavoriteContent = favorite.TypeCase switch
        {
            NewFavorite.TypeOneofCase.UserId => new FavoriteContent { User = new User { UserId = favorite.UserId } },
            NewFavorite.TypeOneofCase.GroupId => new FavoriteContent { Group = new Group { GroupId = favorite.GroupId } },
            _ => new FavoriteContent { DirectCallPhoneNumber = favorite.DirectCallPhoneNumber }
        }
    };

    private FavoriteGroup Resolve(FavoriteGroup group)
    {
        var copy = group.Clone();
        foreach (var favorite in copy.Favorites) Complete(favorite.FavoriteContent);
        return copy;
    }

    private Favorite Resolve(Favorite favorite)
    {
        var copy = favorite.Clone();
        Complete(copy.FavoriteContent);
        return copy;
    }

    private void Complete(FavoriteContent content)
    {
        if (content.FavoriteTypeCase == FavoriteContent.FavoriteTypeOneofCase.User && state.FindAccount(content.User.UserId.Id) is { } account)
            content.User = account.User.Clone();
        if (content.FavoriteTypeCase == FavoriteContent.FavoriteTypeOneofCase.Group && state.Seed.Groups.FirstOrDefault(g => g.GroupId.Id == content.Group.GroupId.Id) is { } group)
            content.Group = group.Clone();
    }

    private static FavoriteGroup Group(Account me, FavoriteGroupId id) =>
        me.FavoriteGroups.FirstOrDefault(g => g.FavoriteGroupId.Id == id.Id) ?? throw NotFound("favorite group " + id.Id);

    private static (FavoriteGroup Group, Favorite Favorite) Favorite(Account me, FavoriteId id) =>
        me.FavoriteGroups.SelectMany(g => g.Favorites.Select(f => (g, f))).FirstOrDefault(x => x.f.FavoriteId.Id == id.Id) is { f: not null } found
            ? found : throw NotFound("favorite " + id.Id);
}
