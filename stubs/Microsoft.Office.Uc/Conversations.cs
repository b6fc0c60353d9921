// Stand-in for Office's Microsoft.Office.Uc type library (outside code, not served): automation,
// conversation manager and conversation window interfaces that 013's wrappers implement, with the
// members they implement. Written from 013's wrappers; no DispIds or GUIDs are taken from the type
// library. Compiled into 013's assembly (see SolvaRia.IMProvider/SolvaRia.IMProvider.csproj).
namespace Microsoft.Office.Uc;

public interface IAutomation
{
    void LaunchAddContactWizard(string contactEmail);
    ConversationWindow? StartConversation(AutomationModalities conversationModes, string[] participantUris,
        AutomationModalitySettings[] contextTypes, object[] contextDatas);
    ConversationWindow JoinConference(string conferenceUrl);
    AsynchronousOperation StartConversationEx(AutomationModalities conversationModes, string[] participantUris,
        AutomationModalitySettings[] contextTypes, object[] contextDatas, object callback, object state);
    AsynchronousOperation JoinConferenceEx(string conferenceUrl, long parentHwnd, object callback, object state);
    ConversationWindow GetConversationWindow(Conversation conversation);
}

public interface ConversationManager
{
    ConversationSummarizerStates SummarizerStates { get; }
    ConversationCollection? Conversations { get; }
    VoiceMailsManager? VoiceMailsManager { get; }
    PreviousConversationsManagerDictionary? PreviousConversationsManagers { get; }
    Conversation AddConversation();
    Conversation JoinConference(string conferenceUrl);
}

public interface ConversationWindow
{
    Conversation? Conversation { get; }
    int Left { get; }
    int Top { get; }
    int Width { get; }
    int Height { get; }
    bool IsDocked { get; }
    bool IsFullScreen { get; }
    long Handle { get; }
    long ParentWindow { get; }
    void Move(int left, int top);
    void Resize(int width, int height);
    void MoveAndResize(int left, int top, int width, int height);
    void Close();
    void Dock(long parentHwnd);
    void Undock();
    AsynchronousOperation OpenExtensibilityWindow(string applicationId, object? callback, object? state);
    void CloseExtensibilityWindow(string applicationId);
    void FlashExtensibilityWindow(string applicationId, bool flash);
}

public interface _IConversationWindowEvents
{
}

// 013 declares these events but never raises them, so they take no arguments here.
public delegate void _IConversationWindowEvents_OnNeedsSizeChangeEventHandler();
public delegate void _IConversationWindowEvents_OnNeedsAttentionEventHandler();

// Types the wrappers only name; no member of theirs is used.
public interface Conversation { }
public interface ConversationCollection { }
public interface VoiceMailsManager { }
public interface PreviousConversationsManagerDictionary { }
