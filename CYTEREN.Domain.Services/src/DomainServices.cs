using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Audio;
using CYTEREN.Domain.Services.AudioRecord;
using CYTEREN.Domain.Services.AutoProv;
using CYTEREN.Domain.Services.BusyLight;
using CYTEREN.Domain.Services.Call;
using CYTEREN.Domain.Services.Call.CallBackOnBusy;
using CYTEREN.Domain.Services.Call.ConferenceCall;
using CYTEREN.Domain.Services.Call.Phone;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Capability;
using CYTEREN.Domain.Services.Chat;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Conference;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Connection.Models;
using CYTEREN.Domain.Services.Contact;
using CYTEREN.Domain.Services.ContactResolver;
using CYTEREN.Domain.Services.Favorite;
using CYTEREN.Domain.Services.Fax;
using CYTEREN.Domain.Services.FmcPhone;
using CYTEREN.Domain.Services.Group;
using CYTEREN.Domain.Services.Headsets;
using CYTEREN.Domain.Services.ImProvider;
using CYTEREN.Domain.Services.Journal;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Module;
using CYTEREN.Domain.Services.Neon;
using CYTEREN.Domain.Services.Outlook;
using CYTEREN.Domain.Services.Presence;
using CYTEREN.Domain.Services.Queue;
using CYTEREN.Domain.Services.Redirect;
using CYTEREN.Domain.Services.Search;
using CYTEREN.Domain.Services.SIP;
using CYTEREN.Domain.Services.SipDevice;
using CYTEREN.Domain.Services.System;
using CYTEREN.Domain.Services.Tapi;
using CYTEREN.Domain.Services.Transcription;
using CYTEREN.Domain.Services.Update;
using CYTEREN.Domain.Services.User;
using CYTEREN.Domain.Services.UserIdLookup;
using CYTEREN.Domain.Services.Vip;
using CYTEREN.Domain.Services.Voicemail;
using CYTEREN.Domain.WCF.Services;
using CYTEREN.Domain.WCF.Services.Interfaces;
using System.Reactive.Linq;
using Splat;

namespace CYTEREN.Domain.Services;

/// <summary>
/// The program's start calls <see cref="Register"/> once: it creates the domain services, each after
/// the services it needs, and registers them in Splat, where the services find each other
/// (Locator.Current.GetService, ValidateUtils.EnsureService).
/// </summary>
public static class DomainServices
{
    /// <param name="trustAnyCertificate">Accept server certificates that don't verify (e.g. a server with
    /// a self-signed certificate).</param>
    /// <param name="agentName">Name of the agent when several sign in from one process: it names the
    /// log events and the stored token file.</param>
    public static void Register(bool trustAnyCertificate = false, string? agentName = null)
    {
        Register<ICertificateValidationService>(new CertificateValidationService(trustAnyCertificate));
        Register<IHttpClientFactoryService>(new HttpClientFactoryService());
        Register<IAuthenticationService>(new AuthenticationService(agentName: agentName));
        Register<IOneHubSystemProbeService>(new OneHubSystemProbeService());
        Register<IOneHubConnectionService>(new OneHubConnectionService());

        Register<IOneHubSystemService>(new OneHubSystemService());
        Register<IOneHubCapabilityService>(new OneHubCapabilityService());
        Register<IOneHubSipDeviceService>(new OneHubSipDeviceService());
        Register<IOneHubNeonService>(new OneHubNeonService());
        Register<INeonService>(new NeonService(customJoinMeetingHost: null));
        Register<IOneHubUserService>(new OneHubUserService());
        Register<IOneHubMeService>(new OneHubMeService());
        Register<IOneHubGroupService>(new OneHubGroupService());
        Register<IOneHubModuleService>(new OneHubModuleService());
        Register<IOneHubRedirectService>(new OneHubRedirectService());
        Register<IOneHubContactService>(new OneHubContactService());
        Register<IAddressBookService>(new AddressBookService());
        Register<IOneHubFavoriteService>(new OneHubFavoriteService());
        Register<IOneHubChatService>(new OneHubChatService());
        Register<IOneHubUserIdLookupService>(new OneHubUserIdLookupService());
        Register<IOneHubCallService>(new OneHubCallService());
        Register<IOneHubCallBackOnBusyService>(new OneHubCallBackOnBusyService());
        Register<IOneHubConferenceCallService>(new OneHubConferenceCallService());
        Register<IPhoneNumberConverterService>(new PhoneNumberConverterService(hideOwnCountryCode: false));
        Register<IOneHubPresenceService>(new OneHubPresenceService());
        Register<IOneHubFmcPhoneService>(new OneHubFmcPhoneService());
        Register<IEntityDetailsFactory>(new EntityDetailsFactory());
        Register<IVipService>(new VipService());
        Register<IOneHubJournalService>(new OneHubJournalService());
        Register<ICallListService>(new CallListService());
        Register<IOneHubVoicemailService>(new OneHubVoicemailService());
        Register<IVoicemailService>(new VoicemailService());
        Register<IOneHubFaxService>(new OneHubFaxService());
        Register<IFaxListService>(new FaxListService());
        Register<IOneHubAudioRecordService>(new OneHubAudioRecordService());
        Register<IAudioRecordService>(new AudioRecordService());
        Register<IOneHubConferenceService>(new OneHubConferenceService());
        Register<IConferencesService>(new ConferencesService());
        Register<IOneHubQueueService>(new OneHubQueueService());
        Register<IOneHubTranscriptionService>(new OneHubTranscriptionService());
        Register<IOneHubSummaryTaskService>(new OneHubSummaryTaskService());
        Register<IOneHubTranscriptionSessionService>(new OneHubTranscriptionSessionService());
        Register<IWebViewUriBuilder>(new WebViewUriBuilder());
        Register<IAudioDeviceService>(new AudioDeviceService());
        // The headset SDKs start with the program, so that the connection state reaches the headsets from sign-in on.
        var headsetService = new HeadsetService();
        headsetService.InitializeHeadsetSdks();
        Register<IHeadsetService>(headsetService);
        Register<IRingerService>(new RingerService());
        SipService.InitializeSipStack();
        Register<ISipService>(new SipService(agentName: agentName));
        Register<IBusyLightService>(new BusyLightService());
        Register<IPhoneService>(new PhoneService(agentName: agentName));
        // Registers the TAPI line with the TSP registry service while the server or SIP is connected.
        Register<ITapiService>(new TapiService());

        Register<IAutoProvService>(new AutoProvService());
        // The program's update settings as they start: automatic checks on, no version skipped, the public channel.
        Register<IUpdateService>(new UpdateService(isAutoUpdateCheckEnabled: true, autoUpdateCheckSkipVersion: string.Empty, appChannel: string.Empty));
        Register<IAudioPlayerService>(new AudioPlayerService());
        Register<INotificationPlayerService>(new NotificationPlayerService());
        Register<IChatStatusPresetsService>(new ChatStatusPresetsService());
        Register<IChatService>(new ChatService(agentName: agentName));
        // Office's IM provider: the login id and XMPP domain come with the chat's connection state
        // (IImProviderService.UpdateConnectionStateAsync).
        Register<IImProviderService>(new ImProviderService(xmppDomain: string.Empty, loginId: string.Empty));
        Register<IFaxReporterService>(new FaxReporterService());
        Register<IFaxQueueService>(new FaxQueueService());
        Register<IOutlookService>(new OutlookService());
        // The local API's connection API comes later (WcfService.Open, when the host serves it): it needs search.
        Register<IWcfService>(new WcfService());
        Register<IContactResolverService>(new ContactResolverService());
        // One search service per user: each keeps its own results, and the local API's search disposes its own.
        Locator.CurrentMutable.Register<ISearchService>(() => new SearchService());
    }

    /// <summary>
    /// The program's step after sign-in: once the services have their gRPC client, it asks the server
    /// whether the signed-in user may use it (Me: CheckLoginPermission) and grants or withholds the
    /// services' use of the server accordingly.
    /// </summary>
    public static async Task<bool> ApplyLoginPermissionAsync()
    {
        var connection = Locator.Current.GetService<IOneHubConnectionService>()!;
        await connection.ServicesConnectionStatusChanged
            .FirstAsync(status => status.ServicesConnectionState == OneHubServiceConnectionState.Initialized)
            .Timeout(TimeSpan.FromSeconds(30));
        var hasPermission = await Locator.Current.GetService<IOneHubMeService>()!.HasLoginPermissionAsync();
        connection.UpdateHasGrpcPermission(hasPermission);
        return hasPermission;
    }

    private static void Register<T>(T service) => Locator.CurrentMutable.RegisterConstant(service);
}
