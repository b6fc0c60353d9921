using System.Windows;

namespace CYTEREN.UI.Controls;

/// <summary>
/// Struct to summarize all distances for the side pointer control.
/// </summary>
struct Distance
{
    /// <summary>
    /// Maintains the left distance in pixels.
    /// </summary>
    public double LeftDistance { get; }
    /// <summary>
    /// Maintains the right distance in pixels.
    /// </summary>
    public double RightDistance { get; }
    /// <summary>
    /// Maintains the top distance in pixels.
    /// </summary>
    public double TopDistance { get; }
    /// <summary>
    /// Maintains the bottom distance in pixels.
    /// </summary>
    public double BottomDistance { get; }

    /// <summary>
    /// No check is made on the values; negative distances are stored as given.
    /// </summary>
    internal Distance(double leftDistance, double rightDistance, double topDistance, double bottomDistance)
    {
        LeftDistance = leftDistance;
        RightDistance = rightDistance;
        TopDistance = topDistance;
        BottomDistance = bottomDistance;
    }
}
