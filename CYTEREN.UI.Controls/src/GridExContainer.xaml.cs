/*
 * Wraps a grid item and its frame, showing the frame's Visual when it has one and the frame itself
 * otherwise. It can start from the attachable, which creates the frame, or from an existing frame,
 * which supplies its attachable.
 */
namespace CYTEREN.UI.Controls;

public partial class GridExContainer
{
    public IGridExAttachable GridExAttachable { get; }
    public IGridExFrame GridExFrame { get; }

    public GridExContainer(IGridExAttachable gridExAttachable)
    {
        // InitializeComponent must run first so that the named ContentControl exists before its
        // ViewModel is set.
        InitializeComponent();

        GridExAttachable = gridExAttachable;
        GridExFrame = gridExAttachable.CreateGridFrame();
        ContentControl.ViewModel = (GridExFrame.Visual == null)
                                       ? GridExFrame
                                       : GridExFrame.Visual;
    }

    public GridExContainer(IGridExFrame gridExFrame)
    {
        InitializeComponent();

        GridExAttachable = gridExFrame.Attachable;
        GridExFrame = gridExFrame;
        ContentControl.ViewModel = (GridExFrame.Visual == null)
                                       ? GridExFrame
                                       : GridExFrame.Visual;
    }
}
