using System.Windows.Input;

namespace CYTEREN.UI.Controls;

/// <summary>
/// Visual shell of a frame, such as a tab or window, with title and detach command.
/// </summary>
public interface IGridExVisual
{
    /// <summary>
    /// Information to what the element refers
    /// </summary>
    string Title { get; }

    /// <summary>
    /// Determents if an element can get attached multiple times
    /// </summary>
    AttachableType AttachableType { get; }

    /// <summary>
    /// Command that gets invoked to detach the element
    /// </summary>
    ICommand DetachCommand { get; }

    /// <summary>
    /// Signifies that the size of the element is currently being changed
    /// </summary>
    bool IsAdjusting { get; set; }

    /// <summary>
    /// Determents if an element is in a locked state
    /// if locked, the element won't fit any more into the grid
    /// </summary>
    bool IsLocked { get; set; }
}
