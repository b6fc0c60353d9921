using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;
/// <summary>
/// The state of the Communicator client.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ClientState")]
public enum ClientState
{
    /// <summary>
    /// Values are fixed by the COM interface and must not be renumbered. Initializing (6) sits
    /// between Uninitialized and SignedOut in time despite its higher number.
    /// </summary>
    ucClientStateUninitialized = 0, // Not yet initialized
    ucClientStateSignedOut = 1, // Not signed-in and offline
    ucClientStateSigningIn = 2, // In the process of signing-in
    ucClientStateSignedIn = 3, // Signed-in and online
    ucClientStateSigningOut = 4, // In the process of signing-out
    ucClientStateShuttingDown = 5, // In the process of shutdown
    ucClientStateInitializing = 6 // Transition from uninitialized to signed-out is in process.
}
