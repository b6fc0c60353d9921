using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Action to be performed on the contact groups in the contact list.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.GroupAction")]
public enum GroupAction
{
    /// <summary>
    /// Starts at 1; zero is not a valid action.
    /// </summary>
    ucGroupAddContact = 1, // Add a contact to a group
    ucGroupRemoveContact = 2, // Remove contact from a group
    ucGroupDeleteGroup = 3, // Delete a group
    ucGroupRenameGroup = 4 // Rename a group
}
