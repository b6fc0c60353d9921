/*
 * Maps pointer positions on a GridEx to row and column indices, tells whether a drag or mouse
 * position counts as out of range, and measures a container's edges relative to the grid. The row
 * and column methods walk the column definitions, then the row definitions, adding up ActualWidth
 * and ActualHeight, so they rely on a finished layout pass. The gap variants first shift the point
 * by half the first column's width and half the first row's height. GetElementDistance builds the
 * Distance that GridExHelper.GetHitType compares the mouse against.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CYTEREN.Utils.Extensions;

namespace CYTEREN.UI.Controls;

public static class GridExExtensions
{
    /// <summary>
    /// Index k comes back when the coordinate lies at or past the start of definition k. A point
    /// before the first definition gives -1, and one past the last gives the last index. Example
    /// with widths 100, 100, 100 and X=150: the walk passes 0 (column 0) and 100 (column 1), then
    /// stops at 200, so column is 1. With no definitions both outputs stay -1.
    /// </summary>
    public static void GetRowColumn(this GridEx @this, Point position, out int row,
                                    out int           column)
    {
        column = -1;
        var columnPosition = 0.0;
        foreach (var columnDefinition in @this.ColumnDefinitions)
        {
            if (position.X < columnPosition) break;
            column                     += 1;
            columnPosition += columnDefinition.ActualWidth;
        }

        row = -1;

        var rowPosition = 0.0;
        foreach (var rowDefinition in @this.RowDefinitions)
        {
            // Returning here has the same effect as breaking, since the row walk is the last step.
            if (position.Y < rowPosition) return;
            row                  += 1;
            rowPosition += rowDefinition.ActualHeight;
        }
    }

    /// <summary>
    /// Subtracting half a cell moves the switch to the next index from the start of a cell to its
    /// middle. With widths of 100, X=140 tests 90 and gives column 0, while X=150 tests 100 and
    /// gives column 1. First() throws InvalidOperationException when the grid has no column or row
    /// definitions.
    /// </summary>
    public static void GetRowColumnWithGapPositive(this GridEx @this,
                                                   Point                                              position,
                                                   out  int           row, out int column)
    {
        var halfColumnWidth = @this.ColumnDefinitions.First().ActualWidth / 2;
        var halfRowHeight   = @this.RowDefinitions.First().ActualHeight / 2;

        column = -1;
        var columnPosition = 0.0;
        foreach (var columnDefinition in @this.ColumnDefinitions)
        {
            if (position.X - halfColumnWidth < columnPosition) break;
            column                     += 1;
            columnPosition += columnDefinition.ActualWidth;
        }

        row = -1;

        var rowPosition = 0.0;
        foreach (var rowDefinition in @this.RowDefinitions)
        {
            if (position.Y - halfRowHeight < rowPosition) return;
            row                  += 1;
            rowPosition += rowDefinition.ActualHeight;
        }
    }

    /// <summary>
    /// Adding half a cell moves the switch to the next index half a cell earlier. With widths of
    /// 100, X=40 tests 90 and gives column 0, while X=60 tests 110 and gives column 1. This also
    /// needs at least one column and one row definition.
    /// </summary>
    public static void GetRowColumnWithGapNegative(this GridEx @this,
                                                   Point                                              position,
                                                   out  int           row, out int column)
    {
        var halfColumnWidth = @this.ColumnDefinitions.First().ActualWidth / 2;
        var halfRowHeight   = @this.RowDefinitions.First().ActualHeight / 2;

        column = -1;
        var columnPosition = 0.0;
        foreach (var columnDefinition in @this.ColumnDefinitions)
        {
            if (position.X + halfColumnWidth < columnPosition) break;
            column                     += 1;
            columnPosition += columnDefinition.ActualWidth;
        }

        row = -1;

        var rowPosition = 0.0;
        foreach (var rowDefinition in @this.RowDefinitions)
        {
            if (position.Y + halfRowHeight < rowPosition) return;
            row                  += 1;
            rowPosition += rowDefinition.ActualHeight;
        }
    }

    /// <summary>
    /// A drag whose source is a GridExContainer is never treated as out of range; every other drag
    /// defers to the position test.
    /// </summary>
    public static bool IsMouseOutOfRange(this GridEx gridEx, DragEventArgs e)
    {
        if (e.Source is GridExContainer) return false;

        if (!gridEx.IsMousePositionOutOfRange(e)) return false;

        return true;
    }

    public static bool IsMousePositionOutOfRange(this GridEx gridEx,
                                                 DragEventArgs e)
    {
        // The position is taken relative to the grid, so its top-left corner is (0,0).
        var position      = e.GetPosition(gridEx);
        var hitTestResult = VisualTreeHelper.HitTest(gridEx, position);

        // mouse pointer hits an element that lies inside a grid-layout.
        if (hitTestResult?.VisualHit.GetVisualAncestor<GridEx>() != null)
            return true;

        // mouse pointer is gone before the left boundary of the grid-layout.
        if (position.X <= 0.0) return true;

        // mouse pointer is gone before the top boundary of the grid-layout.
        if (position.Y <= 0.0) return true;

        return false;
    }

    /// <summary>
    /// The comparisons are strict, so a point exactly on the left or top edge counts as inside,
    /// unlike in the drag overload.
    /// </summary>
    public static bool IsMousePositionOutOfRange(this GridEx   gridEx,
                                                 MouseEventArgs e) => e.GetPosition(gridEx) is {X: < 0} or {Y: < 0};

    /// <summary>
    /// TransformToAncestor throws InvalidOperationException if the element is not a visual
    /// descendant of the grid. The Distance is built from the left, right, top and bottom edge
    /// coordinates, passed in that order.
    /// </summary>
    internal static Distance GetElementDistance(this GridEx @this,
                                                GridExContainer                                   element)
    {
        // Get the position of the element relative to the top-left corner of GridEx.
        var gridExPosition = element.TransformToAncestor(@this).Transform(new Point());

        // Get the position of the right-bottom corner of the element, using its ActualWidth and ActualHeight.
        var gridExRightBottumPosition = new Point(gridExPosition.X + element.ActualWidth,
                                                  gridExPosition.Y + element.ActualHeight);

        return new Distance(gridExPosition.X, gridExRightBottumPosition.X,
                            gridExPosition.Y, gridExRightBottumPosition.Y);
    }
}
