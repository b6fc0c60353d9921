using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Group types.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.GroupType")]
public enum GroupType
{
    /// <summary>
    /// Starts at 1; zero is not a valid group type.
    /// </summary>
    ucCustomGroup = 1, // Custom group
    ucRecentContacts = 2, // Recent contacts group
    ucDistributionGroup = 3, // A distribution list group
    ucFrequentContacts = 4, // Frequent contacts group
    ucFavoriteContacts = 5, // Favorite contacts group
    ucDelegateGroup = 6, // Delegate group
    ucResponseServiceGroup = 7 // Response group
}
