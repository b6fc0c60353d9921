using CYTEREN.Domain.WCF.Model;
using CYTEREN.Domain.WCF.Services.Interfaces;
using CYTEREN.Domain.WCF.Wcf.Interfaces;

namespace CYTEREN.Domain.WCF.Wcf;

/// <summary>
/// The local API that a connected program (such as the mail program's add-in) talks to: telephony, call list,
/// function key search, contact resolution and calendar state in one service, and the client's events through
/// <see cref="EventQueue"/>. The host serves it over its WCF transport; the domain services reach the program
/// behind it as <see cref="IWcfService"/>.
/// </summary>
public abstract class ConnectionApi : ITelephonyApi, ISearchApi, IWcfService
{
    public UccEventQueue EventQueue { get; protected set; } = null!;

    public abstract IObservable<bool> IsOutlookConnectedChanged { get; }

    public abstract UccServerConnectionState ConnectionState();

    public abstract Task<string?> ResolveNumberToNameAsync(string number);

    public abstract Task<List<UccResolvedContact>?> FindContactsByNameAsync(string searchTerm, CancellationToken cancellationToken);

    public abstract Task RequestCallProtocolAsync(int maxCount, bool showGroupCalls, bool suppressDuplicates, string requestId, bool isManualRequest);

    public abstract string PlaceCallEx(string phoneNumber, UccPhoneNumberSource phoneNumberSource);

    public abstract void HangupCall(string callParticipantId);

    public abstract string GetCountryCode();

    public abstract string GetAreaCode();

    public abstract int GetInternalNumberLength();

    public abstract Task<UccFunctionKeySearchResult> SearchFunctionKeys(string searchTerm, bool includeAvatar);

    public abstract void RegisterResolverCallback(string resolverName);

    public abstract void ResolverReady(bool isReady);

    public abstract void UnRegisterResolverCallback();

    public abstract bool IsResolverCallbackRegistered();

    public abstract void OfficeCalendarStateChanged(UccOfficeCalendarState oldOfficeCalendarState, UccOfficeCalendarState newOfficeCalendarState, string calendarSourceName);

    public abstract bool IsClientInterestedInCalendarState();

    public abstract void RegisterCalendarStateCallback(string resolverName);

    public abstract void UnRegisterCalendarStateCallback();

    public abstract bool IsCalendarStateCallbackRegistered();

    public abstract void RegisterOfficeCalenderStateChanged(Action<UccOfficeCalendarState, UccOfficeCalendarState> handler);
}
