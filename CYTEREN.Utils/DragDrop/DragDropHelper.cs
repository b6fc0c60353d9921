namespace CYTEREN.Utils.DragDrop;

/// <summary>
/// Drag-and-drop state shared between a drag's source and its drop target.
/// </summary>
public static class DragDropHelper
{
    /// <summary>
    /// Whether the item being dragged may be dropped where it is now; the drop target sets it on
    /// each check and reads it on drop.
    /// </summary>
    public static bool IsDragDropValid { get; set; }

    /// <summary>
    /// Ends the current drag: nothing may be dropped until the next check says so.
    /// </summary>
    public static void TerminateDragDrop() => IsDragDropValid = false;
}
