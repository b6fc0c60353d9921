using System;

namespace CYTEREN.UI.Controls;

/// <summary>
/// Values are persisted, so each member keeps its explicit number; gaps such as 46 must not be
/// reused.
/// </summary>
[Serializable]
public enum HotKeyType
{
    //########################################################################################
    //################ Do only add hotkeys at the end of this list, do not reorder !!! #######
    //#################### you will create undercover errors that should be avoided !!! ######
    //########################################################################################

    DialSelectedString = 42,
    DialClipboardString = 43,
    AcceptCall = 44,
    DisconnectCall = 45,
    ToggleView = 47
}
