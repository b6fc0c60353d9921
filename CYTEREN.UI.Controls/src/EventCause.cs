namespace CYTEREN.UI.Controls;

/// <summary>
/// Why a TypeSearch combobox raised an event; only EnterPressed may carry a value.
/// </summary>
public enum EventCause
{
    /// <summary>
    /// Zero, so an unset cause reads as Other.
    /// </summary>
    Other = 0,
    /// <summary>
    /// When a TypeSearch combobox closed up
    /// Value = null.
    /// </summary>
    PopupClosed,
    /// <summary>
    /// When a TypeSearch combobox item was clicked
    /// and the popup also closed
    /// Value = null.
    /// </summary>
    ItemClicked,
    /// <summary>
    /// When a TypeSearch combobox item was double clicked
    /// Value = null.
    /// </summary>
    ItemDoubleClicked,
    /// <summary>
    /// When Enter was pressed in a TypeSearch combobox
    /// Value may have the selected item - this depends of the implementation of the converter class.
    /// </summary>
    EnterPressed,
    /// <summary>
    /// When Esc was pressed in a TypeSearch combobox
    /// Value = null.
    /// </summary>
    EscapePressed,
    /// <summary>
    /// When Tab was pressed in a TypeSearch combobox 
    /// Value = null.
    /// </summary>
    TabPressed,
    /// <summary>
    /// When a MouseDown happens outside off the TypeSearchComboBox control
    /// Value = null.
    /// </summary>
    MouseDown,
    /// <summary>
    /// When a MouseUp happens outside off the TypeSearchComboBox control
    /// Value = null.
    /// </summary>
    MouseUp
}
