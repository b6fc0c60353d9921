/*
 * Extension methods that fold the provider's telephony and chat presence states into the
 * application's availability values, with every state not listed treated as offline.
 */
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using SolvaRia.IMProvider;
using SolvaRia.IMProvider.Models;
using CYTEREN.Domain.Services.Presence.Models;

namespace CYTEREN.Domain.Utils;

public static class ImProviderUtils
{
	/// <summary>
	/// Ringing still counts as available, and only an active call reports Busy.
	/// </summary>
	public static TelephonyAvailability Convert(this OneHubTelephonyState telephonyUserState)
	{
		switch (telephonyUserState)
		{
			case OneHubTelephonyState.Available:
			case OneHubTelephonyState.Ringing:
				return TelephonyAvailability.Available;
			case OneHubTelephonyState.Active:
				return TelephonyAvailability.Busy;
			case OneHubTelephonyState.Unavailable:
			default:
				return TelephonyAvailability.Offline;
		}
	}

	/// <summary>
	/// Away and ExtendedAway both become Away, and FreeForChat is treated like Available.
	/// </summary>
	public static ChatAvailability Convert(this OneHubChatState xmppPresenceState)
	{
		switch (xmppPresenceState)
		{
			case OneHubChatState.Available:
			case OneHubChatState.FreeForChat:
				return ChatAvailability.Available;
			case OneHubChatState.Away:
			case OneHubChatState.ExtendedAway:
				return ChatAvailability.Away;
			case OneHubChatState.DoNotDisturb:
				return ChatAvailability.DoNotDisturb;
			case OneHubChatState.Unavailable:
			default:
				return ChatAvailability.Offline;
		}
	}
}
