using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Additional contact data that is not part of typical contact information.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ContactSetting")]
public enum ContactSetting
{
    /// <summary>
    /// The high nibbles differ between members, so these are not a contiguous range and cannot be
    /// iterated by counting.
    /// </summary>
    ucContactTagged = 0x10000000, // Is the contact tagged (used for instant call). This is not used in the Lync product.
    ucContactAccessLevel = 0x30000001, // The access level (AccessLevel) of the user. This is not used in the Lync product.
    /// <summary>
    /// Deprecated; its value lives in Contact.ContactNote instead.
    /// </summary>
    ucContactExchangeServiceEntryId = 2, // This property is deprecated. Microsoft.Office.Uc.Contact.ContactNote is the Value of this contact setting.
    ucContactSource = 0x30000003, // The source of the contact. This is not used in the Lync product.
    ucContactDefaultContactEndpoint = 0x40000004 // The default contact endpoint address as it was stored when Communicator was previously used.
}
