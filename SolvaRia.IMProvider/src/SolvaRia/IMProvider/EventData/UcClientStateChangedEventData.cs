/*
 * Carries an old and a new client state to COM event handlers; both are fixed at construction, and
 * StatusCode is the constant 200 whatever the states are.
 */
using System.Runtime.InteropServices;

using Microsoft.Office.Uc;

namespace SolvaRia.IMProvider.EventData;

[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
public class UcClientStateChangedEventData : ClientStateChangedEventData
{
    public ClientState OldState { get; }
    public ClientState NewState { get; }
    public new int StatusCode => 200;

    internal UcClientStateChangedEventData(ClientState oldState, ClientState newState)
    {
        OldState = oldState;
        NewState = newState;
    }

    /// <summary>
    /// Without arguments both states stay Uninitialized, the enum's zero value.
    /// </summary>
    internal UcClientStateChangedEventData()
    {
        OldState = ClientState.ucClientStateUninitialized;
        NewState = ClientState.ucClientStateUninitialized;
    }
}
