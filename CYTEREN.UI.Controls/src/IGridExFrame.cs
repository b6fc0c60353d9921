namespace CYTEREN.UI.Controls;

/// <summary>
/// One placed instance of an attachable, carrying its grid position, size and visual.
/// </summary>
public interface IGridExFrame
{
    #region Events

    /// <summary>
    /// Raised when the frame is detached; resetSize tells whether its size should go back to the
    /// defaults.
    /// </summary>
    event DetachElement OnDetachElement;

    #endregion Events

    /// <summary>
    /// Used to identify the frame
    /// </summary>
    string Id { get; }

    /// <summary>
    /// Row of GridEx element
    /// </summary>
    int Row { get; set; }

    /// <summary>
    /// Column of GridEx element
    /// </summary>
    int Column { get; set; }

    /// <summary>
    /// Default height of GridEx element
    /// </summary>
    int DefaultHeight { get; }

    /// <summary>
    /// Default width of GridEx element
    /// </summary>
    int DefaultWidth { get; }

    /// <summary>
    /// Minimal height of GridEx element
    /// </summary>
    int MinimalHeight { get; }

    /// <summary>
    /// Minimal width of GridEx element
    /// </summary>
    int MinimalWidth { get; }

    /// <summary>
    /// Height of GridEx element
    /// </summary>
    int Height { get; set; }

    /// <summary>
    /// Width of GridEx element
    /// </summary>
    int Width { get; set; }

    /// <summary>
    /// Reference to a visual implementation such as tab and window
    /// </summary>
    IGridExAttachable Attachable { get; }

    /// <summary>
    /// Reference to a visual frame implementation such as a tab or window override
    /// </summary>
    IGridExVisual Visual { get; }

    #region Nested Types

    /// <summary>
    /// Delegate that is invoked if a detach occurs (eg by closing a tab or an window)
    /// </summary>
    public delegate void DetachElement(IGridExFrame gridExElement, bool resetSize);

    #endregion Nested Types
}
