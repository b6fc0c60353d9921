namespace CYTEREN.UI.Controls;

/// <summary>
/// Position and size in grid cells for one WorkspaceGrid child.
/// </summary>
public interface IWorkspaceFrame
{
    /// <summary>
    /// Row of workspace frame
    /// </summary>
    int Row { get; }

    /// <summary>
    /// Column of workspace frame
    /// </summary>
    int Column { get; }

    /// <summary>
    /// Height of workspace frame
    /// </summary>
    int Height { get; }

    /// <summary>
    /// Width of workspace frame
    /// </summary>
    int Width { get; }
}
