// Stand-in for Office's Microsoft.Office.Uc type library (outside code, not served): the contact,
// contact manager, subscription, group and dictionary interfaces that 013's wrappers implement,
// with the members they implement. Written from 013's wrappers; no DispIds or GUIDs are taken from
// the type library. Compiled into 013's assembly (see SolvaRia.IMProvider/SolvaRia.IMProvider.csproj).
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Microsoft.Office.Uc;

/// <summary>
/// Declares the contact model as interfaces without bodies. A Contact reaches its ContactManager,
/// its custom GroupCollection and two read-only dictionaries, one keyed by information type and one
/// by setting. The ContactManager finds contacts by URI or telephone URI and creates
/// ContactSubscriptions that follow chosen information types at a refresh rate. Its searches,
/// lookups and group changes each take a callback and a state object and return an
/// AsynchronousOperation.
/// </summary>
public interface Contact
{
    ContactSettingDictionary Settings { get; }
    ContactManager? ContactManager { get; }
    GroupCollection? CustomGroups { get; }
    UnifiedCommunicationType UnifiedCommunicationType { get; }
    string Uri { get; }
    ContactInformationDictionary BatchGetContactInformation(ContactInformationType[] contactInformationTypes);
    object? GetContactInformation(ContactInformationType contactInformationType);
    bool CanStart(ModalityTypes modalityTypes);
    bool CanMoveToGroup(Group targetGroup, Group sourceGroup);
}

public interface ContactManager
{
    GroupCollection Groups { get; }
    ContactSubscription CreateSubscription();
    AsynchronousOperation Search(string searchString, SearchProviders providers, SearchFields searchFields,
        SearchOptions searchOptions, uint maxResults, object contactsAndGroupsCallback, object state);
    AsynchronousOperation RemoveContactFromAllGroups(Contact contact, object contactsAndGroupsCallback, object state);
    string GetSearchProviderID(SearchProviders provider);
    AsynchronousOperation AddCustomGroup(string customGroupName, object contactsAndGroupsCallback, object state);
    AsynchronousOperation AddDistributionGroup(DistributionGroup distributionGroup, object contactsAndGroupsCallback, object state);
    AsynchronousOperation RemoveGroup(Group group, object contactsAndGroupsCallback, object state);
    void SuspendSubscriptions();
    void ResumeSubscriptions();
    SearchFields GetSearchFields();
    SearchProviderStatusType GetSearchProviderStatus(SearchProviders provider);
    string GetExpertSearchQueryString(string searchString);
    Contact? GetSelfContact();
    Contact? GetContactByUri(string contactUri);
    Contact GetContactByTel(string telUri);
    AsynchronousOperation Lookup(string lookupString, object? contactsAndGroupsCallback, object? state);
}

public interface ContactEndpoint
{
    ContactEndpointType Type { get; }
    string DisplayName { get; }
    string Uri { get; }
    bool CanStart(ModalityTypes modalityTypes);
}

public interface ContactSubscription
{
    ContactSubscriptionRefreshRate LastSubscribedRefreshRate { get; }
    ContactInformationType[] LastSubscribedContactInformation { get; }
    Contact[] Contacts { get; }
    void Subscribe(ContactSubscriptionRefreshRate subscriptionFreshness, ContactInformationType[] contactInformationTypes);
    void Unsubscribe();
    void AddContact(Contact contact);
    void RemoveContact(Contact contact);
    void AddContactByUri(string contactUri);
    void AddContacts(Contact[] contacts);
}

public interface Group : IEnumerable
{
    GroupType Type { get; }
    string Name { get; }
    string Id { get; }
    ContactManager ContactManager { get; }
    int Count { get; }
    AsynchronousOperation AddContact(Contact contact, object? groupCallback, object? state);
    AsynchronousOperation RemoveContact(Contact pContact, object? groupCallback, object? state);
    bool CanInvoke(GroupAction action, Contact? contact);
    bool TryGetContact(string uri, [UnscopedRef] out Contact? value);
}

public interface GroupCollection : IEnumerable
{
    int Count { get; }
    Group this[int index] { get; }
    bool TryGetGroup(string groupName, [UnscopedRef] out Group? value);
    GroupCollection GetGroupsByType(GroupType groupType);
    int IndexOf(Group? group);
}

public interface DistributionGroup { }

public interface ContactInformationDictionary
{
    object?[] Values { get; }
    int Count { get; }
    ContactInformationType[] Keys { get; }
    object? this[ContactInformationType key] { get; }
    bool TryGetValue(ContactInformationType key, [UnscopedRef] out object? value);
    ContactInformationType GetKeyAt(int index);
    object? GetValueAt(int index);
    bool ContainsKey(ContactInformationType key);
}

public interface ContactSettingDictionary
{
    ContactSetting[] Keys { get; }
    object?[] Values { get; }
    int Count { get; }
    object? this[ContactSetting key] { get; }
    bool TryGetValue(ContactSetting key, [UnscopedRef] out object? value);
    ContactSetting GetKeyAt(int index);
    object? GetValueAt(int index);
    bool ContainsKey(ContactSetting key);
}
