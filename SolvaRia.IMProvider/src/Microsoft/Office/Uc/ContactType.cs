using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Indicates the different types of contacts that Communicator has.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ContactType")]
public enum ContactType
{
    /// <summary>
    /// Implicitly numbered from 0, so inserting a member would renumber all later ones.
    /// </summary>
    ucContactPresentityUnknown, // Type of the contact is unknown
    ucContactPresentityPerson, // Individual person or entry on an address book. It is the most common type of contact
    ucContactPresentityHuntgroup, // Hunt group contact, in Lync, it could be a response group or delegate
    ucContactPresentityAutoAttendant, // Auto attendant contact
    ucContactPresentityAutomatedBot // An automated bot contact
}
