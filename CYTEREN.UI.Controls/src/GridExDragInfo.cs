/*
 * Records a dragged container with its grid row and column. The constructor does not set height
 * and width, so they stay 0 until assigned.
 */
namespace CYTEREN.UI.Controls;

public class GridExDragInfo
{
    public GridExContainer DraggedExContainer { get; }
    public int             DraggedContainerRow { get; set; }
    public int             DraggedContainerColumn { get; set; }
    public int             DraggedContainerHeight { get; set; }
    public int             DraggedContainerWidth { get; set; }

    public GridExDragInfo(GridExContainer draggedExContainer, int draggedContainerRow, int draggedContainerColumn)
    {
        DraggedExContainer   = draggedExContainer;
        DraggedContainerRow = draggedContainerRow;
        DraggedContainerColumn    = draggedContainerColumn;
    }
}
