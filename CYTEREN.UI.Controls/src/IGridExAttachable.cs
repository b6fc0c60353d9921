using System;

namespace CYTEREN.UI.Controls;

/// <summary>
/// Describes content that can be placed in the grid, with its sizes and how often it may appear.
/// </summary>
public interface IGridExAttachable
{
    /// <summary>
    /// Declares the default height the GridEx element should have
    /// </summary>
    int DefaultHeight { get; }

    /// <summary>
    /// Declares the default width the GridEx element should have
    /// </summary>
    int DefaultWidth { get; }

    /// <summary>
    /// Declares the minimal height the GridEx element should have
    /// </summary>
    int MinimalHeight { get; }

    /// <summary>
    /// Declares the minimal width the GridEx element should have
    /// </summary>
    int MinimalWidth { get; }

    /// <summary>
    /// Determents if an element is currently being displayed
    /// </summary>
    bool IsActive { get; set; }

    /// <summary>
    /// Determents if an element can be attached multiple times
    /// </summary>
    AttachableType AttachableType { get; set; }

    /// <summary>
    /// The type of the view that is associated with the attachable
    ///
    /// This property is used to find out which FrameworkElement to display when the attachable gets opened
    /// </summary>
    Type ContentType { get; }

    /// <summary>
    /// This method is used to instantiate a new frame for a GridEx element
    /// </summary>
    IGridExFrame CreateGridFrame();
}
