// OneHub server stand-in: the server's own settings and identities: System, Capability, Module, SipDevice, Neon,
// Chat (chat ids of users) and UserIdLookup, answered from the seed's server part and the signed-in account.
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Jalvotro.Onehub.Api.V1.Capability;
using Jalvotro.Onehub.Api.V1.Chat;
using Jalvotro.Onehub.Api.V1.Module;
using Jalvotro.Onehub.Api.V1.Sfpbx.Neon;
using Jalvotro.Onehub.Api.V1.Sipdevice;
using Jalvotro.Onehub.Api.V1.System;
using Jalvotro.Onehub.Api.V1.Useridlookup;
using static OneHub.StandIn.OneHubState;

namespace OneHub.StandIn;

public sealed class SystemServer(OneHubState state) : SystemService.SystemServiceBase
{
    public override Task<GetServerVersionResponse> GetServerVersion(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetServerVersionResponse { Version = state.Seed.Server.Version });

    public override Task<GetWebServerConfigurationResponse> GetWebServerConfiguration(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetWebServerConfigurationResponse { HttpsActive = true, HttpsPort = context.GetHttpContext().Connection.LocalPort });

    public override Task<GetGlobalLineConfigurationResponse> GetGlobalLineConfiguration(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => state.Seed.Server.LineConfiguration);

    public override Task<GetOAuthConfigurationResponse> GetOAuthConfiguration(GetOAuthConfigurationRequest request, ServerCallContext context) =>
        state.ReplyAsync(() => state.Seed.Server.OauthConfigurations.FirstOrDefault(c => c.Type == request.OauthServiceType)?.Configuration
                               ?? throw NotFound("OAuth configuration " + request.OauthServiceType));
}

public sealed class CapabilityServer(OneHubState state) : CapabilityService.CapabilityServiceBase
{
    public override Task<GetCapabilitiesResponse> GetCapabilities(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetCapabilitiesResponse { ServiceCapabilities = { state.Seed.Server.Capabilities.Select(t => new ServiceCapability { ServiceType = t }) } });
}

public sealed class ModuleServer(OneHubState state) : ModuleService.ModuleServiceBase
{
    public override Task<GetModulesResponse> GetModules(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetModulesResponse { Modules = { Me(context).Modules } });

    public override Task<Empty> ActivateModule(ActivateModuleRequest request, ServerCallContext context) => Set(context, request.ModuleId, true);

    public override Task<Empty> DeactivateModule(DeactivateModuleRequest request, ServerCallContext context) => Set(context, request.ModuleId, false);

    private Task<Empty> Set(ServerCallContext context, ModuleId id, bool active) => state.ChangeAsync(() =>
    {
        var me = Me(context);
        var module = me.Modules.FirstOrDefault(m => m.ModuleId.Id == id.Id) ?? throw NotFound("module " + id.Id);
        if (module.ReadOnly) throw Invalid("module " + id.Id + " is read-only");
        module.Active = active;
        state.Publish(me, new ModuleEventResponse { ModuleChanged = new() { Modules = { module } } });
    });

    public override Task SubscribeModuleEvents(Empty request, IServerStreamWriter<ModuleEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream);
}

public sealed class SipDeviceServer(OneHubState state) : SipDeviceService.SipDeviceServiceBase
{
    /// <summary>
    /// Hands out the account's SIP credentials for the device; when another device held them, it is told (the account's
    /// streams get SipDeviceRegistered).
    /// </summary>
    public override Task<RegisterSipDeviceResponse> RegisterSipDevice(RegisterSipDeviceRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var me = Me(context);
        if (me.SipDevice.SipUserId.Id == "") throw NotFound("SIP account of " + me.Login);
        if (me.SipDeviceId != "" && me.SipDeviceId != request.SipDeviceId.Id)
            state.Publish(me, new SipDeviceEventResponse { SipDeviceRegistered = new() { SipUserId = me.SipDevice.SipUserId } });
        me.SipDeviceId = request.SipDeviceId.Id;
        return new RegisterSipDeviceResponse { SipDeviceConfig = me.SipDevice };
    });

    public override Task SubscribeSipDeviceEvents(Empty request, IServerStreamWriter<SipDeviceEventResponse> responseStream, ServerCallContext context) =>
        state.Stream(context, responseStream);
}

public sealed class NeonServer(OneHubState state) : NeonService.NeonServiceBase
{
    public override Task<GetNeonTokenResponse> GetNeonToken(Empty request, ServerCallContext context) =>
        state.ReplyAsync(() => new GetNeonTokenResponse { Token = NewId() + NewId() });
}

public sealed class ChatServer(OneHubState state) : ChatService.ChatServiceBase
{
    public override Task<GetChatIdResponse> GetChatId(GetChatIdRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var chatId = state.Account(request.UserId.Id).ChatId;
        return chatId == "" ? throw NotFound("chat id of " + request.UserId.Id) : new GetChatIdResponse { ChatId = new ChatId { Id = chatId } };
    });

    public override Task<GetUserIdResponse> GetUserId(GetUserIdRequest request, ServerCallContext context) => state.ReplyAsync(() =>
        new GetUserIdResponse { UserId = (state.Accounts.FirstOrDefault(a => a.ChatId != "" && a.ChatId == request.ChatId.Id) ?? throw NotFound("chat id " + request.ChatId.Id)).User.UserId });
}

public sealed class UserIdLookupServer(OneHubState state) : UserIdLookupService.UserIdLookupServiceBase
{
    /// <summary>Finds the account by whichever identifier the request carries and answers all three.</summary>
    public override Task<GetUserIdentifiersResponse> GetUserIdentifiers(GetUserIdentifiersRequest request, ServerCallContext context) => state.ReplyAsync(() =>
    {
        var id = request.UserIdentifier;
        var account = state.Accounts.FirstOrDefault(a =>
                          id.AccountId != "" && a.AccountId == id.AccountId || id.UserId?.Id is { Length: > 0 } u && a.User.UserId.Id == u
                          || id.OneHubUserId?.Id is { Length: > 0 } o && a.OneHubUserId == o)
                      ?? throw NotFound("user");
        return new GetUserIdentifiersResponse
        {
            UserIdentifiers = new UserIdentifier { AccountId = account.AccountId, UserId = account.User.UserId, OneHubUserId = new() { Id = account.OneHubUserId } }
        };
    });
}
