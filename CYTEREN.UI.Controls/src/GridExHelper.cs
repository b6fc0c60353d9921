/*
 * Classifies a point against an element's edges and pulls the attached item out of drag-and-drop
 * data.
 */
using System.Linq;
using System.Windows;

namespace CYTEREN.UI.Controls;

/// <summary>
/// Provides helper methods for the library
/// </summary>
internal static class GridExHelper
{
    /// <summary>
    /// Bounds are inclusive, so a point lying on an edge counts as inside. Bands 20 units wide
    /// along each edge decide the result. Corners are checked before edges and the left band before
    /// the right, so an element narrower than 40 reports left-side hits. Example for edges 0, 200,
    /// 0, 100: (10,90) lies within 20 of both left and bottom and gives LL, while (100,50) gives
    /// Body.
    /// </summary>
    internal static HitType GetHitType(Point mousePosition, Distance elementDistance)
    {
        if (mousePosition.X < elementDistance.LeftDistance) return HitType.None;
        if (mousePosition.X > elementDistance.RightDistance) return HitType.None;
        if (mousePosition.Y < elementDistance.TopDistance) return HitType.None;
        if (mousePosition.Y > elementDistance.BottomDistance) return HitType.None;

        if (mousePosition.X - elementDistance.LeftDistance < 20)
        {
            if (mousePosition.Y - elementDistance.TopDistance < 20) return HitType.UL;
            if (elementDistance.BottomDistance - mousePosition.Y < 20) return HitType.LL;
            return HitType.L;
        }

        if (elementDistance.RightDistance - mousePosition.X < 20)
        {
            if (mousePosition.Y - elementDistance.TopDistance < 20) return HitType.UR;
            if (elementDistance.BottomDistance - mousePosition.Y < 20) return HitType.LR;
            return HitType.R;
        }

        if (mousePosition.Y - elementDistance.TopDistance < 20) return HitType.T;
        if (elementDistance.BottomDistance - mousePosition.Y < 20) return HitType.B;

        return HitType.Body;
    }

    /// <summary>
    /// Accepts either the attachable itself or a container that wraps one; anything else yields
    /// null.
    /// </summary>
    internal static IGridExAttachable? TryGetElement(object dragObject)
    {
        if (dragObject is IGridExAttachable tile) return tile;
        if (dragObject is GridExContainer tileContainer) return tileContainer.GridExAttachable;
        return null;
    }

    /// <summary>
    /// Only the first listed format is read, and First() throws if the data object reports no
    /// formats.
    /// </summary>
    internal static object GetDragObject(System.Windows.IDataObject dataObject) =>
        dataObject.GetData(dataObject.GetFormats().First());
}

/// <summary>
/// Represents a position on a two dimensional plane
/// </summary>
internal struct GridExPoint
{
    public int X { get; set; }
    public int Y { get; set; }

    internal GridExPoint(int x, int y)
    {
        X = x;
        Y = y;
    }
}
