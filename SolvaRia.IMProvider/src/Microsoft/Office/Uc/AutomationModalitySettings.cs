using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// The set of conversation settings required by communications client automation API.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.AutomationModalitySettings")]
public enum AutomationModalitySettings
{
    /// <summary>
    /// Each setting carries a value of the type named in its comment; passing another type breaks
    /// the consumer's cast.
    /// </summary>
    uiaConversationContextSubject = 1, // Value type is String.
    uiaConversationContextPreviousConversation = 2, // Value type is AutomationPSessionData.
    /// <summary>
    /// Participant identifiers must be well formed or conference participants can be lost.
    /// </summary>
    uiaConversationContextOutlookEntryId = 3, // Value type is String. Specify a login user's valid and well-formed Exchange Global Unique Id for each participant.
        // The communications client automation allows multi-user conference to call one single user. Typically,
        // the communications client checks wheather an Exchange Global Unique id is valid and well-formed. So specify a well-formed Exchange Global Unique id. Conference participants will be lost after initiating conversation.
    uiaConversationContextFilePathToTransfer = 4, // Type is String. Sets the file attachment in the conversation. This property also can be used to initiate a file-transfer session only. This means you
        // could not use it to initiate an instant messaging session.
    uiaConversationContextFileIsShared = 5, // Type is Boolean. By default, it is true. Controls the direction (incoming and outgoing) of file transfer session.
    /// <summary>
    /// Only takes effect together with setting 7 when the message should go out at once.
    /// </summary>
    uiaConversationContextFirstInstantMessage = 6, // Type is String. Sets the first message sent by the caller to the conversation window.
    uiaConversationContextSendFirstInstantMessageImmediately = 7, // Type is Boolean. By default, it is false. Use it to communications client pops up the conversation window or sends the first instant
        // message during starting an instant messaging session at the startup of instant messaging session.
    uiaConversationContextFileHistoryLink = 8, // Type is String. Use it to add a hyperlink to the file-transfer session summary history UI.
    /// <summary>
    /// Routes the conference call to the given address rather than the invitee's client.
    /// </summary>
    uiaConversationContextStartConferenceByCallingMeAt = 9, // Type is String. Initiates a conference with a SIP URI or telephone number using by communications client automation instead of the
        // invitee's logged-on communications client. That means, only the invitees' logged-on communications client will receive the incoming call.
    uiaConversationContextSharedProcess = 10, // Type is UInt32. It is for sharing a single process using process ID.
    /// <summary>
    /// Carries a window handle narrowed to a 32-bit value.
    /// </summary>
    uiaConversationContextSharedWindow = 11, // Type is UInt32. It is for sharing a window using window handle.
    /// <summary>
    /// Takes null as its value; the setting's presence alone selects desktop sharing.
    /// </summary>
    uiaConversationContextSharedDesktop = 12, // Type is null. It is for sharing the desktop.
    uiaConversationContextSharedMonitor = 13, // Type is UInt32. . It is for sharing a specific monitor out of multiple.
    /// <summary>
    /// Not usable for file sharing inside an IM conversation; setting 4 covers that case.
    /// </summary>
    uiaConversationContextDataObjectForFileTransfer = 14, // Type is ILyncScenarioContext. Type is ILyncContextDataForFileTransfer.
        // Data object used to share files. This setting can be used to initiate a new file transfer
        // conversation or to invite a new user in an ongoing file transfer conversation. Sharing files in
        // an IM conversation is not supported for this setting and uiaConversationContextFilePathToTransfer
        // or IContextForFileTransfer should be used instead.
    uiaConversationContextApplicationId = 15, // Type is UiaAppSharingApplicationId. It is used to identify the option was choosen from either desktop
        // drop-down list or GROUP-chat drop-down list. This setting is a must have for Application sharing
        // automation.
    uiaConversationContextApplicationData = 16, // Type is Object. Additional options to use while start application sharing
    /// <summary>
    /// Only adds information to the conversation start; it does not start one alone.
    /// </summary>
    uiaConversationContextHyperLink = 17, // Type is String. It is used to pass a hyperlink as an additional piece of information while starting
        // conversation.
    uiaConversationContextParentWindow = 18, // Type is Object. This property to be used to set parent window to work as model dialog.
    /// <summary>
    /// Switches the meeting copy text only.
    /// </summary>
    uiaConversationContextMeetNow = 19, // Type is Boolean. It is used to setup "MeetNow" meeting copy in place of "Active now" meeting copy.
    /// <summary>
    /// Only honoured by one scenario context, per the comment.
    /// </summary>
    uiaConversationContextRemoteEndpointUri = 20, // Type is String. It is used to pass the remote's endpoint Uri (could be the contact's preferred endpoint
        // other than the automation user). Currently only the automation with Lync preview scenario context
        // supports setting this property.
    uiaConversationContextMax = 21
}
