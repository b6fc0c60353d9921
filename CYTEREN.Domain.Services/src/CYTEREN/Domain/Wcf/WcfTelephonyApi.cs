/*
 * Bridges a phone service to a connection's event queue. Call group additions, state changes and
 * removals become new-call, call-state and call-removed events, and global line configuration
 * changes become a line config event. Placing and hanging up calls both run in the background and
 * return at once. Services not passed in are resolved from the Splat locator, and both
 * subscriptions made in the constructor live until Dispose.
 */
using DynamicData;
using DynamicData.Binding;
using SolvaRia.Utils.Instrumentation.Extensions;
using SolvaRia.Utils.Utils;
using Splat;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.System;
using CYTEREN.Domain.Services.System.Models;
using CYTEREN.Domain.Utils;
using CYTEREN.Domain.WCF.Model.Events;
using CYTEREN.Domain.WCF.Wcf;
using NLog;
using System.Reactive.Disposables;
using CYTEREN.Domain.Services.Call.Phone;
using CYTEREN.Domain.WCF.Model;

namespace CYTEREN.Domain.Wcf;

public sealed class WcfTelephonyApi : TelephonyApi, IDisposable
{
	#region fields

	private readonly IPhoneService _phoneService;
	private readonly IDisposable _cleanUp;
	private readonly ConnectionApi _connectionApi;

	#endregion

	#region logger

	private readonly Logger _logger = NLogConfigurator.GetLogger4CurrentClass();

	#endregion

	#region ctor

	public WcfTelephonyApi(ConnectionApi connectionApi, IPhoneService? phoneService = null, IOneHubSystemService? oneHubSystemService = null)
	{
		_phoneService = phoneService ?? Locator.Current.GetService<IPhoneService>();
		oneHubSystemService ??= Locator.Current.GetService<IOneHubSystemService>();
		_connectionApi = connectionApi;

		// AutoRefreshOnObservable re-emits a group as refreshed whenever its CallStateChanged
		// fires, so each state change reaches OnCallGroupRefreshed, alongside the add and remove
		// handlers.
		var callGroupsSubscribe = _phoneService.Connect()
		                                       .AutoRefreshOnObservable(callGroup => callGroup.CallStateChanged)
		                                       .OnItemAdded(OnCallGroupAdded)
		                                       .OnItemRefreshed(OnCallGroupRefreshed)
		                                       .OnItemRemoved(OnCallGroupRemoved)
		                                       .Subscribe();

		var globalLineConfigChangedSubscribe = oneHubSystemService.GlobalLineConfigChanged.Subscribe(OnUciGlobalLineConfigurationChanged);

		// Gathers both subscriptions so that Dispose can end them together.
		_cleanUp = Disposable.Create(() =>
		                             {
		                             	callGroupsSubscribe.Dispose();
		                             	globalLineConfigChangedSubscribe.Dispose();
		                             });
	}
	#endregion

	#region overrides

#pragma warning disable 4014
	/// <summary>
	/// The hangup runs on the thread pool without being awaited, so the method returns before the
	/// call is ended and its outcome is not reported back.
	/// </summary>
	public override void HangupCall(string? callParticipantId)
	{
		_logger.Info(callParticipantId ?? "");
		Task.Run(async () => await _phoneService?.HangupCallAsync(callParticipantId!));
	}

#pragma warning restore 4014

	/// <summary>
	/// The participant id is generated here, passed along with the call request and returned at
	/// once, before the call is placed, so the caller can match later call events to it. The source
	/// cast maps by underlying numeric value, so the two enums must keep matching values.
	/// </summary>
	public override string PlaceCallEx(string phoneNumber, UccPhoneNumberSource phoneNumberSource)
	{
		var callParticipantId = Guid.NewGuid().ToString();
		Task.Run(async () => await _phoneService!.PlaceCallWithPhoneAsync(phoneNumber, string.Empty, (PhoneNumberSource)phoneNumberSource, callParticipantId));
		return callParticipantId;
	}
	#endregion

	#region event reactions

	private void OnCallGroupAdded(CallGroup callGroup)
	{
		_connectionApi.EventQueue.Enqueue(new UccNewCallEvent(CreateCall(callGroup)));
	}

	private void OnCallGroupRefreshed(CallGroup callGroup)
	{
		_connectionApi.EventQueue.Enqueue(new UccCallStateChangedEvent(CreateCall(callGroup)));
	}

	private void OnCallGroupRemoved(CallGroup callGroup)
	{
		// Removal events carry only the primary participant's id, not a full call.
		_connectionApi.EventQueue.Enqueue(new UccCallRemovedEvent(callGroup.PrimaryCallParticipant.CallParticipantId));
	}

	private void OnUciGlobalLineConfigurationChanged(OneHubGlobalLineConfig globalLineConfig)
	{
		// Number range bounds are turned into strings, while the prefix and federation flag are
		// copied unchanged.
		var numberRanges = globalLineConfig.NumberRanges.Select(uciNumberRange => new UccLineConfigNumberRange
		                                                                          {
			                                                                          Prefix = uciNumberRange.Prefix,
			                                                                          StartRange = uciNumberRange.FirstNumber.ToString(),
			                                                                          EndRange = uciNumberRange.LastNumber.ToString(),
			                                                                          IsFederation = uciNumberRange.IsFederation
		                                                                          }).ToList();

		_connectionApi.EventQueue.Enqueue(new UccLineConfigChangedEvent(publicCallPrefix: globalLineConfig.PublicAccessPrefix, countryCode: globalLineConfig.CountryCode, areaCode: globalLineConfig.AreaCode, internalNumberLength: globalLineConfig.InternalNumberLength, numberRanges: numberRanges));
	}
	
	#endregion

	#region convert

	/// <summary>
	/// Every field comes from the group's primary participant except IsCaller, which uses the
	/// group's direction. PeerNumberOutlook repeats the peer number.
	/// </summary>
	private UccCall CreateCall(CallGroup callGroup)
	{
		return new UccCall
		       {
			       IsCaller = callGroup.CallDirection == OneHubCallDirection.Outbound,
			       OwnNumber = callGroup.PrimaryCallParticipant.OwnNumber,
			       OwnName = callGroup.PrimaryCallParticipant.OwnName,
			       PeerNumber = callGroup.PrimaryCallParticipant.PeerNumber,
			       PeerName = callGroup.PrimaryCallParticipant.PeerName,
			       PeerNumberOutlook = callGroup.PrimaryCallParticipant.PeerNumber,
			       ConnectedTimestamp = callGroup.PrimaryCallParticipant.ConnectedTimestamp,
			       IsInternalCall = callGroup.PrimaryCallParticipant.IsInternalCall,
			       UciCallId = callGroup.PrimaryCallParticipant.CallParticipantId,
			       CallState = ConvertToUccCallState(callGroup.PrimaryCallParticipant.CallState, callGroup.PrimaryCallParticipant.CallDirection)
		       };
	}

	/// <summary>
	/// Provisional splits by direction: inbound gives Offering, outbound gives Dialing, and any
	/// other direction falls through to Unknown, as do unlisted states. Consult maps to Held, Ccbs
	/// to Overflowed and Disconnected to NoCall.
	/// </summary>
	private UccCallState ConvertToUccCallState(OneHubCallState callState, OneHubCallDirection callDirection)
	{
		switch (callState)
		{
			case OneHubCallState.Provisional when callDirection == OneHubCallDirection.Inbound:
				return UccCallState.Offering;
			case OneHubCallState.Provisional when callDirection == OneHubCallDirection.Outbound:
				return UccCallState.Dialing;
			case OneHubCallState.Ringing:
				return UccCallState.Incoming;
			case OneHubCallState.RingBack:
				return UccCallState.Alerting;
			case OneHubCallState.Connected:
				return UccCallState.Connected;
			case OneHubCallState.Parked:
				return UccCallState.Parked;
			case OneHubCallState.Consult:
				return UccCallState.Held;
			case OneHubCallState.ConferenceActive:
				return UccCallState.Conferenced;
			case OneHubCallState.ConferenceInactive:
				return UccCallState.ConferenceHeld;
			case OneHubCallState.ConferenceConsult:
				return UccCallState.ConferenceConsultation;
			case OneHubCallState.VoicemailLinked:
				return UccCallState.VoicemailLinked;
			case OneHubCallState.VoicemailMain:
				return UccCallState.VoicemailMain;
			case OneHubCallState.Ccbs:
				return UccCallState.Overflowed;
			case OneHubCallState.LoginLogout:
				return UccCallState.LogInOut;
			case OneHubCallState.MusicOnHoldTest:
				return UccCallState.MOHTest;
			case OneHubCallState.Disconnected:
				return UccCallState.NoCall;
			default:
				return UccCallState.Unknown;
		}
	}
	#endregion
	#region implement IDisposable

	/// <summary>
	/// Ends both subscriptions, after which no more call or line config events are queued.
	/// </summary>
	public void Dispose()
	{
		_cleanUp?.Dispose();
	}
	#endregion
}
