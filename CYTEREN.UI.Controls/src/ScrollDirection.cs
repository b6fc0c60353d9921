namespace CYTEREN.UI.Controls;

/// <summary>
/// Axis along which scrolling happens.
/// </summary>
internal enum ScrollDirection
{
    /// <summary>
    /// Vertical up or down
    /// </summary>
    Vertical,

    /// <summary>
    /// Horizontal left or right
    /// </summary>
    Horizontal
};
