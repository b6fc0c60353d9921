// Stand-in for Office's Microsoft.Office.Uc type library (outside code, not served): the event data
// interfaces of the events that 013's wrappers raise or declare, with the members 013 fills.
// Compiled into 013's assembly (see SolvaRia.IMProvider/SolvaRia.IMProvider.csproj).
namespace Microsoft.Office.Uc;

public interface ClientStateChangedEventData
{
    ClientState OldState { get; }
    ClientState NewState { get; }
    int StatusCode { get; }
}

public interface ContactInformationChangedEventData
{
    ContactInformationType[] ChangedContactInformation { get; }
}

public interface SearchProviderStateChangedEventData
{
    SearchProviders Provider { get; }
    SearchProviderStatusType NewStatus { get; }
}

// Event data of events 013 declares but never raises; no member of theirs is used.
public interface ClientSettingsChangedEventData { }
public interface ContactSettingChangedEventData { }
public interface UriChangedEventData { }
public interface GroupCollectionChangedEventData { }
public interface ConversationManagerEventData { }
public interface SummarizerStatesChangedEventData { }
