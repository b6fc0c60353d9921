using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Indicates whether the communications client is in Delegator mode or on Response Group mode.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ClientType")]
public enum ClientType
{
    /// <summary>
    /// Numbering starts at 1, so zero is not a valid client type.
    /// </summary>
    ucClientTypeUC = 1, // User of the communications client
    ucClientTypeDelegator = 2, // Delegator of the communications client
    ucClientTypeResponseGroup = 3, // User of a response group on the communications client
    ucClientTypeAnonymous = 4 // Anonymous interaction with LCC
}
