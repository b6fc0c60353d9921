/*
 * Gives Office a COM-visible conversation manager object. It declares the added, removed and
 * summarizer-state events and always reports the all-states summarizer flag.
 */
using System.Runtime.InteropServices;
using Microsoft.Office.Uc;

namespace SolvaRia.IMProvider
{
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[ComSourceInterfaces(typeof(_IConversationManagerEvents))]
	public class UcOfficeConversationManager : ConversationManager
	{
		public ConversationSummarizerStates SummarizerStates
		{
			// Returns a constant, regardless of any conversation.
			get { return ConversationSummarizerStates.ucConversationSummarizerAllStates; }
		}

		public ConversationCollection? Conversations { get; }
		public VoiceMailsManager? VoiceMailsManager { get; }
		public PreviousConversationsManagerDictionary? PreviousConversationsManagers { get; }

		public event _IConversationManagerEvents_OnConversationAddedEventHandler?
			OnConversationAdded;

		public event _IConversationManagerEvents_OnConversationRemovedEventHandler?
			OnConversationRemoved;

		public event _IConversationManagerEvents_OnSummarizerStatesChangedEventHandler?
			OnSummarizerStatesChanged;

		#region overrides
		public Conversation AddConversation()
		{
			throw new System.NotImplementedException();
		}

		public Conversation JoinConference(string conferenceUrl)
		{
			throw new System.NotImplementedException();
		}
		#endregion
	}
}
