/*
 * Implements the connection API by forwarding each call to one of five helper objects, for
 * telephony, call list, search, contact resolution and calendar state, all created in the
 * constructor. It owns the event queue those helpers write to. It tracks whether the backend
 * services are connected from the connection service's status stream. It exposes an
 * Outlook-connected flag as an observable that emits only on change.
 */
using NLog;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.WCF.Model;
using CYTEREN.Domain.WCF.Model.Events;
using CYTEREN.Domain.WCF.Wcf;
using CYTEREN.Domain.WCF.Wcf.Interfaces;
using SolvaRia.Utils.Utils;
using Splat;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CYTEREN.Domain.Wcf;

public sealed class WcfConnectionApi : ConnectionApi
{
    private readonly WcfTelephonyApi _wcfTelephonyApi;
    private readonly WcfCallListApi _wcfCallListApi;
    private readonly WcfSearchApi _wcfSearchApi;
    private readonly WcfContactResolverApi _wcfContactResolverApi;
    private readonly WcfCalendarStateApi _wcfCalendarStateApi;
    /// <summary>
    /// This is a plain Rx subject with no replay, so subscribers see only the changes raised after
    /// they subscribe.
    /// </summary>
    private readonly ISubject<bool> _isOutlookConnectedChanged;
    private bool _isOutlookConnected;
    /// <summary>
    /// Only OnServicesConnected sets this flag; until the first status arrives it is false and
    /// ConnectionState reports Disconnected.
    /// </summary>
    private bool _uciServicesConnected;
    private readonly Logger _logger = NLogConfigurator.GetLogger4CurrentClass();

    public override IObservable<bool> IsOutlookConnectedChanged => _isOutlookConnectedChanged.AsObservable();

    public bool IsOutlookConnected
    {
        get => _isOutlookConnected;
        set
        {
            // Setting the same value again emits nothing, so subscribers get exactly one
            // notification per actual change.
            if (_isOutlookConnected == value)
            {
                return;
            }
            _isOutlookConnected = value;
            _isOutlookConnectedChanged.OnNext(IsOutlookConnected);
        }
    }

    public WcfConnectionApi(bool isInterestedInCalendarState, IOneHubConnectionService? oneHubConnectionService = null)
    {
        // Falls back to the Splat locator; if no service is found there either, no status is ever
        // received and the connection stays reported as Disconnected.
        oneHubConnectionService ??= Locator.Current.GetService<IOneHubConnectionService>();

        // The queue is created before the telephony and call list helpers receive this connection,
        // so it already exists whenever they enqueue events.
        EventQueue = new UccEventQueue();
        _wcfTelephonyApi = new WcfTelephonyApi(this);
        _wcfCallListApi = new WcfCallListApi(this);
        _wcfSearchApi = new WcfSearchApi();
        _wcfContactResolverApi = new WcfContactResolverApi();
        _wcfCalendarStateApi = new WcfCalendarStateApi(isInterestedInCalendarState);
        _isOutlookConnectedChanged = new Subject<bool>();
        oneHubConnectionService?.ServicesConnectionStatusChanged.Subscribe(OnServicesConnected);
    }

    public override UccServerConnectionState ConnectionState()
    {
        if (!_uciServicesConnected)
        {
            return UccServerConnectionState.Disconnected;
        }

        return UccServerConnectionState.Connected;
    }

    public override async Task<string?> ResolveNumberToNameAsync(string number)
    {
        // The resolver lookup runs on the thread pool; a number that resolves to nothing yields
        // null instead of an empty string.
        return await Task.Run(() =>
        {
            if (!_wcfContactResolverApi.TryResolveNumberToName(number, out var name))
            {
                return null;
            }

            return name;
        });
    }

    public override async Task<List<UccResolvedContact>?> FindContactsByNameAsync(string searchTerm, CancellationToken cancellationToken)
    {
        // Because the token is passed to Task.Run, it cancels the work only if signalled before
        // the work starts; the lookup itself does not observe it. Null is returned when no contact
        // is found, never an empty list.
        return await Task.Run(() =>
        {
            if (!_wcfContactResolverApi.TryFindContactsByName(searchTerm, out var resolvedContacts))
            {
                return null;
            }

            return resolvedContacts;
        }, cancellationToken);
    }

    public override async Task RequestCallProtocolAsync(int maxCount, bool showGroupCalls, bool suppressDuplicates, string requestId, bool isManualRequest)
    {
        await _wcfCallListApi.RequestCallProtocolAsync(maxCount, showGroupCalls, suppressDuplicates, requestId, isManualRequest);
    }

    public override string PlaceCallEx(string phoneNumber, UccPhoneNumberSource phoneNumberSource)
    {
        return _wcfTelephonyApi.PlaceCallEx(phoneNumber, phoneNumberSource);
    }

    public override void HangupCall(string callParticipantId)
    {
        _wcfTelephonyApi.HangupCall(callParticipantId);
    }

    public override string GetCountryCode()
    {
        return _wcfTelephonyApi.GetCountryCode();
    }

    public override string GetAreaCode()
    {
        return _wcfTelephonyApi.GetAreaCode();
    }

    public override int GetInternalNumberLength()
    {
        return _wcfTelephonyApi.GetInternalNumberLength();
    }

    public override async Task<UccFunctionKeySearchResult> SearchFunctionKeys(string searchTerm, bool includeAvatar)
    {
        return await _wcfSearchApi.SearchFunctionKeys(searchTerm, includeAvatar);
    }

    public override void RegisterResolverCallback(string resolverName)
    {
        _wcfContactResolverApi.RegisterResolverCallback(resolverName);
    }

    public override void ResolverReady(bool isReady)
    {
        _wcfContactResolverApi.ResolverReady(isReady);
        // Resolver readiness doubles as the Outlook connection flag, so ResolverReady(false) also
        // reports Outlook as disconnected to IsOutlookConnectedChanged subscribers.
        IsOutlookConnected = isReady;
    }

    public override void UnRegisterResolverCallback()
    {
        _wcfContactResolverApi.UnRegisterResolverCallback();
    }

    public override bool IsResolverCallbackRegistered()
    {
        return _wcfContactResolverApi.IsResolverCallbackRegistered();
    }

    public override void OfficeCalendarStateChanged(UccOfficeCalendarState oldOfficeCalendarState, UccOfficeCalendarState newOfficeCalendarState, string calendarSourceName)
    {
        _wcfCalendarStateApi.OfficeCalendarStateChanged(oldOfficeCalendarState, newOfficeCalendarState, calendarSourceName);
    }

    public override bool IsClientInterestedInCalendarState()
    {
        return _wcfCalendarStateApi.IsClientInterestedInCalendarState();
    }

    public override void RegisterCalendarStateCallback(string resolverName)
    {
        _wcfCalendarStateApi.RegisterCalendarStateCallback(resolverName);
    }

    public override void UnRegisterCalendarStateCallback()
    {
        _wcfCalendarStateApi.UnRegisterCalendarStateCallback();
    }

    public override bool IsCalendarStateCallbackRegistered()
    {
        return _wcfCalendarStateApi.IsCalendarStateCallbackRegistered();
    }

    public override void RegisterOfficeCalenderStateChanged(Action<UccOfficeCalendarState, UccOfficeCalendarState> handler)
    {
        // The handler is subscribed through a new delegate over handler.Invoke. It fires only when
        // the cumulated state across all calendar sources changes.
        _wcfCalendarStateApi.CumulatedOfficeCalendarStateChanged += handler.Invoke;
    }

    private void OnServicesConnected(Services.Connection.Models.OneHubServicesConnectionStatus servicesConnectionStatus)
    {
        _uciServicesConnected = servicesConnectionStatus.Connected;
        // The same flag decides both the enum state and the boolean passed with it, so the two
        // always agree.
        EventQueue?.Enqueue(new UccServerConnectionStateEvent(_uciServicesConnected ? UccServerConnectionState.Connected : UccServerConnectionState.Disconnected,
                _uciServicesConnected));
    }
}
