/*
 * Lays out frames on a fixed lattice of equal cells, where items can be dragged in from outside,
 * then moved and resized with the mouse. Frames in the GridFrames list become GridExContainer
 * children, placed by their Row, Column, Height and Width, and a bool table records which cells
 * they cover. Each placement and resize goes through CanDrop, which checks bounds and occupancy
 * and also writes DragDropHelper.IsDragDropValid, a flag that OnDrop reads later. External drags
 * run OnDragEnter, then OnDragOver for a shadow preview, then OnDragLeave or OnDrop. In-grid
 * adjustments run OnMouseMove for hover cursors, OnMouseDown to start, OnMouseMove to apply, and
 * OnMouseUp or OnMouseLeave to finish, and a placeholder image with text shows while no container
 * is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NLog;
using SolvaRia.Utils.Utils;
using CYTEREN.Localization;
using CYTEREN.Utils;
using CYTEREN.Utils.DragDrop;
using CYTEREN.Utils.Extensions;
using SVGImage.SVG;

namespace CYTEREN.UI.Controls
{
    /// <summary>
    /// Children are of three kinds: one GridExCell per lattice cell that drag shadows paint, one
    /// GridExContainer per placed frame, and the optional placeholder grid.
    /// </summary>
    public class GridEx : Grid
    {
        #region Dependency properties

        /// <summary>
        /// Number of lattice rows, 24 by default; it sizes the occupancy table in the constructor,
        /// the row definitions and cells in OnInitialized, and the bound of every CanDrop check.
        /// </summary>
        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register("Rows", typeof(int), typeof(GridEx),
                new FrameworkPropertyMetadata(24));

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register("Columns", typeof(int), typeof(GridEx),
                new FrameworkPropertyMetadata(24));

        public int Rows
        {
            get => (int)GetValue(RowsProperty);
            set => SetValue(RowsProperty, value);
        }

        public int Columns
        {
            get => (int)GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        /// <summary>
        /// Background painted on free cells under a drag preview; InvalidShadowBrush paints the
        /// blocked cells of an invalid one.
        /// </summary>
        public static readonly DependencyProperty ShadowBrushProperty =
            DependencyProperty.Register("ShadowBrush", typeof(Brush), typeof(GridEx),
                new FrameworkPropertyMetadata(Brushes.Orange));

        public static readonly DependencyProperty InvalidShadowBrushProperty =
            DependencyProperty.Register("InvalidShadowBrush", typeof(Brush), typeof(GridEx),
                new FrameworkPropertyMetadata(Brushes.Red));

        public static readonly DependencyProperty GridCellStrokeProperty =
            DependencyProperty.Register("GridCellStroke", typeof(Brush), typeof(GridEx),
                new FrameworkPropertyMetadata(Brushes.DimGray));


        public Brush ShadowBrush
        {
            get => (Brush)GetValue(ShadowBrushProperty);
            set => SetValue(ShadowBrushProperty, value);
        }

        public Brush InvalidShadowBrush
        {
            get => (Brush)GetValue(InvalidShadowBrushProperty);
            set => SetValue(InvalidShadowBrushProperty, value);
        }

        public Brush GridCellStroke
        {
            get => (Brush)GetValue(GridCellStrokeProperty);
            set => SetValue(GridCellStrokeProperty, value);
        }

        /// <summary>
        /// Assigning a new URI rebuilds the placeholder through CreatePlaceholder.
        /// </summary>
        public static readonly DependencyProperty PlaceholderProperty =
            DependencyProperty.Register("Placeholder", typeof(Uri), typeof(GridEx),
                new PropertyMetadata(default(Uri), PlaceholderChangedCallback));

        public Uri Placeholder
        {
            get => (Uri)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        private static void PlaceholderChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
            => ((GridEx)obj).CreatePlaceholder();

        /// <summary>
        /// Builds a centred image and header text on one non-interactive grid and adds it over the
        /// cells.
        /// </summary>
        private void CreatePlaceholder()
        {
            // Removes the previous placeholder so repeated URI changes never leave more than one
            // in Children.
            if (_placeholder != null) { Children.Remove(_placeholder); }

            // Starts hidden if containers already exist, the same rule TogglePlaceholder uses; hit
            // testing is off so it never intercepts drags or clicks meant for the cells beneath.
            _placeholder = new Grid
            {
                Visibility =
                    _activeGridContainer.Any() ? Visibility.Hidden : Visibility.Visible,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false
            };
            try
            {
                _placeholder.Children.Add(new SVGImage.SVG.SVGImage()
                {
                    UriSource = Placeholder,
                    Height = 192,
                    Width = 192,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    IsHitTestVisible = false,
                });
                // Image and text share one centred grid; the 150 top margin pushes the text below
                // the centre so it sits under the 192-pixel image.
                _placeholder.Children.Add(new TextBlock()
                {
                    Text = LocalizationResource.WorkspaceSetupPlaceholderHeader,
                    FontSize = 17,
                    Foreground = PlaceholderForeground,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 150, 0, 0),
                    IsHitTestVisible = false,
                });
            }
            catch (Exception e)
            {
                // On failure nothing is added and the field stays null, which turns
                // TogglePlaceholder and HidePlaceholder into no-ops.
                _logger.Error(e);
                _placeholder = null;
                return;
            }

            SetRow(_placeholder, 0);
            SetColumn(_placeholder, 0);
            // With the default 24 by 24 lattice this spans 23 rows and 23 columns from the
            // top-left cell.
            SetRowSpan(_placeholder, Rows - 1);
            SetColumnSpan(_placeholder, Columns - 1);

            Children.Add(_placeholder);
        }

        public Brush PlaceholderForeground
        {
            get => (Brush)GetValue(PlaceholderForegroundProperty);
            set => SetValue(PlaceholderForegroundProperty, value);
        }

        public static readonly DependencyProperty PlaceholderForegroundProperty =
            DependencyProperty.Register("PlaceholderForeground", typeof(Brush),
                typeof(GridEx), new FrameworkPropertyMetadata(Brushes.White));

        /// <summary>
        /// The metadata default list is one instance shared by every GridEx, and the constructor
        /// replaces it per instance. Adding items to the list in place, as AttachElement does on
        /// drop, does not fire the callback; only assigning a different list does.
        /// </summary>
        public static readonly DependencyProperty GridFramesProperty =
            DependencyProperty.Register("GridFrames", typeof(List<IGridExFrame>), typeof(GridEx),
                new FrameworkPropertyMetadata(new List<IGridExFrame>(),
                    GridFramesChangedCallback));

        public List<IGridExFrame> GridFrames
        {
            get => (List<IGridExFrame>)GetValue(GridFramesProperty);
            set => SetValue(GridFramesProperty, value);
        }

        /// <summary>
        /// Old containers are removed and their cells cleared before the new frames mark theirs;
        /// the reverse order would let the clearing erase cells that a new frame shares with an old
        /// one.
        /// </summary>
        private static void GridFramesChangedCallback(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            var gridEx = (GridEx)obj;
            gridEx.DetachGridFrames(e.OldValue);
            gridEx.AttachGridFrames(e.NewValue);
            gridEx.TogglePlaceholder();
        }

        private void DetachGridFrames(object value)
        {
            // Null or non-list values are ignored, such as when no list was set before.
            if (value is not List<IGridExFrame> old) return;
            foreach (var gridExFrame in old)
            {
                // Uses the overload that keeps the frame in its list and keeps its size, since the
                // whole list is being discarded.
                DetachElement(gridExFrame);
            }

            TogglePlaceholder();
        }

        private void AttachGridFrames(object value)
        {
            if (value is not List<IGridExFrame> @new) return;
            foreach (var gridExFrame in @new)
            {
                // Each frame is placed at its stored geometry without an overlap check. A failure,
                // such as a frame reaching past the occupancy table, is reported through OnError
                // as DropFailed, and the remaining frames are still attached.
                try
                {
                    AttachElement(gridExFrame);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(this, new GridExErrorEventArgs(GridExError.DropFailed, e));
                }
            }
        }

        #endregion

        /// <summary>
        /// Raised with a GridExError when attaching or dropping fails; the exception argument is
        /// null when a drop is refused as invalid.
        /// </summary>
        public event EventHandler<GridExErrorEventArgs> OnError;

        #region private fields

        private readonly Logger _logger = NLogConfigurator.GetLogger4CurrentClass();
        /// <summary>
        /// Cells currently painted by the drag shadow, so RemoveDragShadow resets exactly those.
        /// </summary>
        private readonly List<GridExCell> _shadowedCells = [];
        /// <summary>
        /// Containers currently on the grid; this list drives placeholder visibility, container
        /// lookup by frame, and the set of visuals locked during an adjustment.
        /// </summary>
        private readonly List<GridExContainer> _activeGridContainer = [];
        /// <summary>
        /// Cell the last DragOver was evaluated at. The value -1 means none yet, so the first
        /// DragOver of a drag always computes a preview.
        /// </summary>
        private int _draggedAttachableRow = -1;
        private int _draggedAttachableColumn = -1;

        #endregion

        public GridEx()
        {
            AllowDrop = true;
            // Sized from Rows and Columns as they are when the constructor runs;
            // UpdateCellOccupancy and CalculateAffectedCells index this table as [row, column].
            _cellOccupancy = new bool[Rows, Columns];
            // Gives this instance its own list instead of the shared metadata default, so frames
            // added on drop never appear in other GridEx instances. SetCurrentValue still lets a
            // binding or markup value replace it.
            SetCurrentValue(GridFramesProperty, new List<IGridExFrame>());
        }

        protected override void OnInitialized(EventArgs e)
        {
            // The lattice is built here rather than in the constructor so that Rows and Columns
            // set in markup are already applied.
            CreateGrid();
            base.OnInitialized(e);
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            // Hidden as soon as an external drag enters so the shadow cells are visible;
            // OnDragLeave restores it through TogglePlaceholder.
            HidePlaceholder();
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            Point mousePosition = e.GetPosition(this);
            this.GetRowColumn(mousePosition, out var targetRow, out var targetColumn);

            // DragOver fires repeatedly while the pointer stays in one cell, so unchanged cells
            // are skipped to avoid repainting the same shadow.
            if (IsSameDragOverTarget(targetRow, targetColumn)) { return; }

            // The dragged item is resolved from the drag data once and cached until
            // CleanDragCache. If it cannot be resolved, the target cell is not recorded, so the
            // next DragOver tries again.
            _draggedAttachable ??= GridExHelper.TryGetElement(GridExHelper.GetDragObject(e.Data));
            if (_draggedAttachable == null) { return; }

            _draggedAttachableRow = targetRow;
            _draggedAttachableColumn = targetColumn;
            var gridHeight = _draggedAttachable.DefaultHeight;
            var gridWidth = _draggedAttachable.DefaultWidth;
            // The preview uses the item's default size with its top-left at the pointer cell.
            // Example: default height 4 at row 22 of 24 rows ends past the lattice, so both lists
            // come back empty and no cell is painted. This call also sets the validity flag that
            // OnDrop reads.
            if (CanDrop(targetRow, targetColumn, gridHeight, gridWidth,
                    out var affectedCells, out var occupiedCells))
            {
                SetDragShadow(affectedCells, null);
            }
            else
            {
                // Invalid target: free cells get ShadowBrush and blocked ones get
                // InvalidShadowBrush.
                SetDragShadow(affectedCells, occupiedCells);
            }
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            // DragLeave also fires when the pointer crosses between child elements, so cleanup
            // waits until the helper reports the pointer outside the grid.
            if (this.IsMouseOutOfRange(e))
            {
                RemoveDragShadow();
                CleanDragCache();
                TogglePlaceholder();
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            // Uses the cell and validity recorded by the last DragOver; the pointer position at
            // drop time is not read again. With no resolved item there is nothing to place.
            if (_draggedAttachable == null) { return; }

            // The flag holds the result of the last CanDrop call, made for the last DragOver cell.
            if (DragDropHelper.IsDragDropValid)
            {
                try
                {
                    AttachElement(_draggedAttachable, _draggedAttachableRow,
                        _draggedAttachableColumn);
                }
                catch (Exception ex)
                {
                    OnError?.Invoke(this, new GridExErrorEventArgs(GridExError.DropFailed, ex));
                }

                // Ends the shared drag state whether or not attaching threw.
                DragDropHelper.TerminateDragDrop();
            }
            else
            {
                OnError?.Invoke(this, new GridExErrorEventArgs(GridExError.DropFailed, null));
            }

            // Shadow and cache are cleared on every path, so the next drag starts with -1 targets
            // and no painted cells.
            RemoveDragShadow();
            CleanDragCache();
        }

        #region Resizing and Adjusting

        /// <summary>
        /// True where a placed frame covers the cell, indexed [row, column]. Resizing clears a
        /// frame's own cells for the duration of one move so the frame does not block itself.
        /// </summary>
        private readonly bool[,] _cellOccupancy;
        /// <summary>
        /// Non-null only between a mouse-down on a container and CompleteDragDrop; holds the
        /// dragged container and the pointer cell and size being tracked.
        /// </summary>
        private GridExDragInfo _gridExDragInfo;
        /// <summary>
        /// Part of the container under the pointer, such as the body, an edge or a corner. Set
        /// while hovering; read by mouse-down, the resize switch and the cursor logic.
        /// </summary>
        private HitType _mouseHitType;
        private bool _dragInProgress;
        private Grid _placeholder;
        /// <summary>
        /// Item being dragged in from outside, cached by OnDragOver and cleared by CleanDragCache.
        /// </summary>
        private IGridExAttachable _draggedAttachable;

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if ((e.ChangedButton != MouseButton.Left) ||
                (e.ButtonState != MouseButtonState.Pressed)) { return; }

            Point mousePosition = e.GetPosition(this);
            this.GetRowColumn(mousePosition, out var targetRow, out var targetColumn);

            // A press outside any container starts nothing.
            if (!TryGetContainer(mousePosition, out var gridContainer)) { return; }

            // The hit type comes from the last hover in OnMouseMove; None means the pointer was
            // not over a usable part of a container.
            if (_mouseHitType == HitType.None) { return; }

            _gridExDragInfo = new GridExDragInfo(gridContainer, targetRow, targetColumn);
            _dragInProgress = true;

            if (gridContainer.GridExFrame.Visual != null)
            {
                // Other visuals are locked and the dragged one is flagged as adjusting while the
                // gesture lasts; CompleteDragDrop undoes both.
                LockVisual(GetVisualsExcept(gridContainer.GridExFrame.Visual));
                gridContainer.GridExFrame.Visual.IsAdjusting = true;
            }

            // Recomputed at the press point in case the pointer moved since the last hover update.
            SetHitType(mousePosition, gridContainer);
            SetMouseCursor();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point mousePosition = e.GetPosition(this);
            this.GetRowColumn(mousePosition, out var targetRow, out var targetColumn);

            // Without an active adjustment, moves only update the hit type and cursor; during one,
            // each move re-evaluates the container's position or size.
            if (!_dragInProgress)
            {
                ShowAdjustOpportunities(mousePosition);
            }
            else
            {
                CalculateResizedContainer(mousePosition, targetRow, targetColumn);
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Releasing the button and leaving the control both end an adjustment in the same way.
            CompleteDragDrop();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            CompleteDragDrop();
        }

        /// <summary>
        /// Applies one mouse move to the dragged container: a body hit moves it, and an edge or
        /// corner hit resizes it from that side. Each side helper returns -1 for a part it leaves
        /// unchanged, and only non-negative values are written into the drag info before
        /// AdjustContainer applies them.
        /// </summary>
        private void CalculateResizedContainer(Point mousePosition, int targetRow, int targetColumn)
        {
            if (_gridExDragInfo == null) { return; }

            // Two gap-aware readings of the pointer cell; the cases below pick one or the other
            // depending on which edge moves.
            this.GetRowColumnWithGapPositive(mousePosition, out var rowPositive,
                out var columnPositive);
            this.GetRowColumnWithGapNegative(mousePosition, out var rowNegative,
                out var columnNegative);
            var gridExFrame = _gridExDragInfo.DraggedExContainer.GridExFrame;
            // No change while the frame's top row lies strictly between the two readings. This
            // return comes before the frame's cells are freed, so occupancy stays intact.
            if (rowPositive < gridExFrame.Row && rowNegative > gridExFrame.Row) { return; }

            // Clears the frame's own cells so CanDrop checks only against other frames; every path
            // below marks them again with the updated geometry.
            UpdateCellOccupancy(gridExFrame, false, false);

            // Used only for the top edge of the upper-right corner.
            var targetRowPositive = rowPositive + 1;
            // Last covered row. Example: Row 2 with Height 3 covers rows 2 to 4, so this is 4.
            var gridRowEnd = gridExFrame.Row + gridExFrame.Height - 1;
            var gridColumnEnd = gridExFrame.Column + gridExFrame.Width - 1;

            // A value of (-1, -1) keeps both position and length.
            var resizeHeightAndTop = new PositionLength(-1, -1);
            var resizedColumnAndWidth = new PositionLength(-1, -1);

            switch (_mouseHitType)
            {
                case (HitType.Body):
                    // Moving keeps the size; the cells are marked again at the new position.
                    MoveContainer(targetRow, targetColumn);
                    UpdateCellOccupancy(gridExFrame, true, false);
                    return;
                case HitType.UR:
                    resizeHeightAndTop =
                        GetResizedRowHeightTop(gridExFrame, targetRowPositive);
                    resizedColumnAndWidth = new PositionLength(-1,
                        GetResizedWidthRight(gridExFrame, columnPositive, gridColumnEnd));
                    break;
                case HitType.UL:
                    resizeHeightAndTop =
                        GetResizedRowHeightTop(gridExFrame, rowNegative);
                    resizedColumnAndWidth = GetResizedColumnWidthLeft(gridExFrame, columnNegative);
                    break;
                case HitType.LR:
                    resizeHeightAndTop = new PositionLength(-1,
                        GetResizedHeightBottom(gridExFrame, rowPositive, gridRowEnd));
                    resizedColumnAndWidth = new PositionLength(-1,
                        GetResizedWidthRight(gridExFrame, columnPositive, gridColumnEnd));
                    break;
                case HitType.LL:
                    resizeHeightAndTop = new PositionLength(-1,
                        GetResizedHeightBottom(gridExFrame, rowPositive, gridRowEnd));
                    resizedColumnAndWidth = GetResizedColumnWidthLeft(gridExFrame, targetColumn);
                    break;
                case HitType.L:
                    resizedColumnAndWidth = GetResizedColumnWidthLeft(gridExFrame, columnNegative);
                    break;
                case HitType.R:
                    resizedColumnAndWidth = new PositionLength(-1,
                        GetResizedWidthRight(gridExFrame, columnPositive, gridColumnEnd));
                    break;
                case HitType.B:
                    resizeHeightAndTop = new PositionLength(-1,
                        GetResizedHeightBottom(gridExFrame, rowPositive, gridRowEnd));
                    break;
                case HitType.T:
                    resizeHeightAndTop =
                        GetResizedRowHeightTop(gridExFrame, rowNegative);
                    break;
            }

            // A zero length can be stored here; AdjustHeight and AdjustWidth then skip applying
            // it.
            if (resizeHeightAndTop.Position >= 0)
                _gridExDragInfo.DraggedContainerRow = resizeHeightAndTop.Position;
            if (resizeHeightAndTop.Length >= 0)
                _gridExDragInfo.DraggedContainerHeight = resizeHeightAndTop.Length;

            if (resizedColumnAndWidth.Position >= 0)
                _gridExDragInfo.DraggedContainerColumn = resizedColumnAndWidth.Position;
            if (resizedColumnAndWidth.Length >= 0)
                _gridExDragInfo.DraggedContainerWidth = resizedColumnAndWidth.Length;

            AdjustContainer(_gridExDragInfo.DraggedContainerRow,
                _gridExDragInfo.DraggedContainerColumn);
            UpdateCellOccupancy(gridExFrame, true, false);
        }

        /// <summary>
        /// Shifts the container by as many cells as the pointer moved since the last accepted
        /// position, keeping the offset between the pointer and the container's top-left.
        /// </summary>
        private void MoveContainer(int targetRow, int targetColumn)
        {
            if (_gridExDragInfo == null) { return; }

            var draggedRow = _gridExDragInfo.DraggedContainerRow;
            var draggedColumn = _gridExDragInfo.DraggedContainerColumn;
            // Pointer still on the recorded cell, so there is nothing to move.
            if ((draggedRow == targetRow) && (draggedColumn == targetColumn)) { return; }

            AdjustTargetRow(ref targetRow, ref draggedRow);
            AdjustTargetColumn(ref targetColumn, ref draggedColumn);

            var gridExFrame = _gridExDragInfo.DraggedExContainer.GridExFrame;
            // Checked at the frame's current size, with its own cells already freed by the caller.
            // When blocked, the drag info is not updated, so the next move is measured from the
            // last accepted pointer cell.
            if (!CanDrop(targetRow, targetColumn, gridExFrame.Height, gridExFrame.Width,
                    out _, out _))
            {
                SetMouseCursor(true);
                return;
            }

            SetMouseCursor();
            _gridExDragInfo.DraggedContainerRow = draggedRow;
            _gridExDragInfo.DraggedContainerColumn = draggedColumn;
            AdjustContainer(targetRow, targetColumn);
        }

        private void ShowAdjustOpportunities(Point mousePosition)
        {
            // Hover feedback only: a miss yields HitType.None and the arrow cursor.
            TryGetContainer(mousePosition, out var targetElement);
            SetHitType(mousePosition, targetElement);
            SetMouseCursor();
        }

        /// <summary>
        /// Copies the tracked geometry to the frame and to the container's Grid attached
        /// properties, but only for the parts the current hit type may change; for example, a right
        /// edge changes only the width and a top edge changes row and height.
        /// </summary>
        private void AdjustContainer(int targetRow, int targetColumn)
        {
            switch (_mouseHitType)
            {
                case HitType.None:
                    break;
                case (HitType.Body):
                    AdjustRow(targetRow);
                    AdjustColumn(targetColumn);
                    break;
                case HitType.UR:
                    AdjustRow(targetRow);
                    AdjustHeight();
                    AdjustWidth();
                    break;
                case HitType.UL:
                    AdjustRow(targetRow);
                    AdjustColumn(targetColumn);
                    AdjustHeight();
                    AdjustWidth();
                    break;
                case HitType.LR:
                    AdjustHeight();
                    AdjustWidth();
                    break;
                case HitType.LL:
                    AdjustColumn(targetColumn);
                    AdjustHeight();
                    AdjustWidth();
                    break;
                case HitType.R:
                    AdjustWidth();
                    break;
                case HitType.L:
                    AdjustColumn(targetColumn);
                    AdjustWidth();
                    break;
                case HitType.B:
                    AdjustHeight();
                    break;
                case HitType.T:
                    AdjustRow(targetRow);
                    AdjustHeight();
                    break;
            }
        }

        private void AdjustRow(int targetRow)
        {
            if (_gridExDragInfo == null) { return; }

            // Negative rows are ignored, which covers the -1 marker for "unchanged"; the frame
            // model and Grid.Row are set together so they stay in step.
            if (targetRow < 0) { return; }

            _gridExDragInfo.DraggedExContainer.GridExFrame.Row = targetRow;
            SetRow(_gridExDragInfo.DraggedExContainer, targetRow);
        }

        private void AdjustColumn(int targetColumn)
        {
            if (_gridExDragInfo == null) { return; }

            // Same rule as AdjustRow: negative columns are ignored, and the model and Grid.Column
            // change together.
            if (targetColumn < 0) { return; }

            _gridExDragInfo.DraggedExContainer.GridExFrame.Column = targetColumn;
            SetColumn(_gridExDragInfo.DraggedExContainer, targetColumn);
        }

        private void AdjustHeight()
        {
            if (_gridExDragInfo == null) { return; }

            // A tracked height of zero is not applied, so this path never sets a zero row span.
            if (_gridExDragInfo.DraggedContainerHeight == 0) { return; }

            _gridExDragInfo.DraggedExContainer.GridExFrame.Height =
                _gridExDragInfo.DraggedContainerHeight;
            SetRowSpan(_gridExDragInfo.DraggedExContainer,
                _gridExDragInfo.DraggedContainerHeight);
        }

        private void AdjustWidth()
        {
            if (_gridExDragInfo == null) { return; }

            // A tracked width of zero is not applied, so this path never sets a zero column span.
            if (_gridExDragInfo.DraggedContainerWidth == 0) { return; }

            _gridExDragInfo.DraggedExContainer.GridExFrame.Width =
                _gridExDragInfo.DraggedContainerWidth;
            SetColumnSpan(_gridExDragInfo.DraggedExContainer,
                _gridExDragInfo.DraggedContainerWidth);
        }

        /// <summary>
        /// Turns pointer movement into a new top row for the frame and advances the recorded
        /// pointer row to the current one. Example: frame Row 5, recorded pointer row 6, pointer
        /// now at row 8; the target becomes 5 + 2 = 7 and the recorded row becomes 6 + (7 - 5) = 8.
        /// Equal rows make the frame's current row the target.
        /// </summary>
        private void AdjustTargetRow(ref int targetRow, ref int draggedRow)
        {
            if (draggedRow == targetRow)
            {
                targetRow = _gridExDragInfo.DraggedExContainer.GridExFrame.Row;
                return;
            }

            if (targetRow > draggedRow)
            {
                targetRow = _gridExDragInfo.DraggedExContainer.GridExFrame.Row +
                            (targetRow - draggedRow);
                draggedRow = draggedRow +
                             (targetRow - _gridExDragInfo.DraggedExContainer.GridExFrame.Row);
                return;
            }

            if (targetRow < draggedRow)
            {
                targetRow = _gridExDragInfo.DraggedExContainer.GridExFrame.Row -
                            (draggedRow - targetRow);
                draggedRow = draggedRow -
                             (_gridExDragInfo.DraggedExContainer.GridExFrame.Row - targetRow);
            }
        }

        /// <summary>
        /// Same conversion for columns. Example: frame Column 3, recorded pointer column 10,
        /// pointer now at column 8; the target becomes 3 - 2 = 1 and the recorded column becomes 10
        /// - (3 - 1) = 8.
        /// </summary>
        private void AdjustTargetColumn(ref int targetColumn, ref int draggedColumn)
        {
            if (draggedColumn == targetColumn)
            {
                targetColumn = _gridExDragInfo.DraggedExContainer.GridExFrame.Column;
                return;
            }

            if (targetColumn > draggedColumn)
            {
                targetColumn = _gridExDragInfo.DraggedExContainer.GridExFrame.Column +
                               (targetColumn - draggedColumn);
                draggedColumn = draggedColumn + (targetColumn -
                                                 _gridExDragInfo.DraggedExContainer.GridExFrame
                                                     .Column);
                return;
            }

            if (targetColumn < draggedColumn)
            {
                targetColumn = _gridExDragInfo.DraggedExContainer.GridExFrame.Column -
                               (draggedColumn - targetColumn);
                draggedColumn = draggedColumn -
                                (_gridExDragInfo.DraggedExContainer.GridExFrame.Column -
                                 targetColumn);
            }
        }

        /// <summary>
        /// Top-edge resize. Above the current top the frame grows into the rows in between; below
        /// it the frame shrinks by the rows passed. Equal rows return (-1, -1), leaving the top
        /// unchanged.
        /// </summary>
        private PositionLength GetResizedRowHeightTop(IGridExFrame gridExFrame,
            int targetRow)
        {
            if (targetRow < gridExFrame.Row)
            {
                // Example: Row 5, Height 3, target 3. Rows 3 and 4 are checked across the frame's
                // columns and, if free, the result is position 3 and length 5.
                var draggedHeight = gridExFrame.Row - targetRow;
                var gridRow = targetRow;
                return GetResizedRowHeightTopPositive(gridExFrame, draggedHeight, gridRow);
            }

            if (targetRow > gridExFrame.Row)
            {
                // Example: Row 5, Height 4, target 6. One row is given up, giving position 6 and
                // length 3.
                var draggedHeight = targetRow - gridExFrame.Row;
                var gridRow = targetRow;
                return GetResizedRowHeightTopNegative(gridExFrame, draggedHeight, gridRow);
            }

            return new PositionLength(-1, -1);
        }

        /// <summary>
        /// The first int is the block height and the second is its top row. The height grows by the
        /// number of distinct rows that were found free. Example: height 3 with 2 free rows above
        /// gives 5.
        /// </summary>
        private PositionLength GetResizedRowHeightTopPositive(IGridExFrame gridExFrame,
            int draggedHeight, int gridRow)
        {
            // The strip above the frame must be in range and entirely free, otherwise the top edge
            // does not move. On success every strip cell is free, so the number of distinct rows
            // equals draggedHeight.
            if (!CanDrop(gridRow, gridExFrame.Column, draggedHeight, gridExFrame.Width,
                    out var affectedCells, out _))
            {
                return new PositionLength(-1, -1);
            }

            return new PositionLength(gridRow,
                gridExFrame.Height + affectedCells.Select(p => p.Y).Distinct().ToList().Count);
        }

        private PositionLength GetResizedRowHeightTopNegative(IGridExFrame gridExFrame,
            int draggedHeight, int gridRow)
        {
            // A frame already at or below its minimal height does not shrink from the top.
            if (gridExFrame.MinimalHeight >= gridExFrame.Height) { return new PositionLength(-1, -1); }

            // The checked strip starts at the new top row, inside the frame's own cells that the
            // caller freed.
            if (!CanDrop(gridRow, gridExFrame.Column, draggedHeight, gridExFrame.Width,
                    out var affectedCells, out _))
            {
                return new PositionLength(-1, -1);
            }

            return new PositionLength(gridRow,
                gridExFrame.Height - affectedCells.Select(p => p.Y).Distinct().ToList().Count);
        }

        /// <summary>
        /// Bottom-edge resize that returns the new height, or -1 for no change. Example: Row 2,
        /// Height 3 (last row 4), pointer row 6. Rows 5 and 6 are checked and, if free, the height
        /// becomes 5.
        /// </summary>
        private int GetResizedHeightBottom(IGridExFrame gridExFrame,
            int targetRow,
            int lastRowOfTarget)
        {
            if (targetRow > lastRowOfTarget)
            {
                var draggedHeight = targetRow - lastRowOfTarget;
                var gridRow = (lastRowOfTarget + 1);
                return GetResizedHeightBottomPositive(gridExFrame, draggedHeight, gridRow);
            }

            if (targetRow < lastRowOfTarget)
            {
                if (gridExFrame.MinimalHeight >= gridExFrame.Height) { return -1; }

                // Example: last row 4, pointer row 3. One row is given up, and the height drops by
                // one when the checked cells are free.
                var draggedHeight = lastRowOfTarget - targetRow;
                var gridRow = lastRowOfTarget;
                return GetResizedHeightBottomNegative(gridExFrame, draggedHeight, gridRow);
            }

            return -1;
        }

        private int GetResizedHeightBottomPositive(IGridExFrame gridExFrame,
            int draggedHeight, int gridRow)
        {
            if (!CanDrop(gridRow, gridExFrame.Column, draggedHeight, gridExFrame.Width,
                    out var affectedCells, out _))
            {
                return -1;
            }

            return gridExFrame.Height + affectedCells.Select(p => p.Y).Distinct().ToList().Count;
        }

        private int GetResizedHeightBottomNegative(IGridExFrame gridExFrame,
            int draggedHeight, int gridRow)
        {
            if (!CanDrop(gridRow, gridExFrame.Column, draggedHeight, gridExFrame.Width,
                    out var affectedCells, out _))
            {
                return -1;
            }

            return gridExFrame.Height - affectedCells.Select(p => p.Y).Distinct().ToList().Count;
        }

        /// <summary>
        /// Left-edge resize that returns the new left column and width. Grow example: Column 4,
        /// Width 2, target 1; columns 1 to 3 are checked and, if free, the result is column 1 and
        /// width 5. Shrink example: Column 4, Width 5, target 6; columns 6 and 7 are checked,
        /// giving column 6 and width 3.
        /// </summary>
        private PositionLength GetResizedColumnWidthLeft(IGridExFrame gridExFrame,
            int targetColumn)
        {
            if (targetColumn < gridExFrame.Column)
            {
                var draggedWidth = gridExFrame.Column - targetColumn;
                // Equals targetColumn, where the strip to check starts.
                var gridColumn = (gridExFrame.Column - draggedWidth);
                return GetResizedColumnWidthLeftPositive(gridExFrame, draggedWidth, gridColumn);
            }

            if (targetColumn > gridExFrame.Column)
            {
                var draggedWidth = targetColumn - gridExFrame.Column;
                var gridColumn = targetColumn;
                return GetResizedColumnWidthLeftNegative(gridExFrame, draggedWidth, gridColumn);
            }

            return new PositionLength(-1, -1);
        }

        private PositionLength GetResizedColumnWidthLeftPositive(IGridExFrame gridExFrame,
            int draggedWidth, int gridColumn)
        {
            if (!CanDrop(gridExFrame.Row, gridColumn, gridExFrame.Height, draggedWidth,
                    out var affectedCells, out _))
            {
                return new PositionLength(-1, -1);
            }

            return new PositionLength(gridColumn,
                gridExFrame.Width + affectedCells.Select(p => p.X).Distinct().ToList().Count);
        }

        private PositionLength GetResizedColumnWidthLeftNegative(IGridExFrame gridExFrame,
            int draggedWidth, int gridColumn)
        {
            // No shrink once the frame is at or below its minimal width.
            if (gridExFrame.MinimalWidth >= gridExFrame.Width) { return new PositionLength(-1, -1); }

            if (!CanDrop(gridExFrame.Row, gridColumn, gridExFrame.Height, draggedWidth,
                    out var affectedCells, out _))
            {
                return new PositionLength(-1, -1);
            }

            return new PositionLength(gridColumn,
                gridExFrame.Width - affectedCells.Select(p => p.X).Distinct().ToList().Count);
        }

        /// <summary>
        /// Right-edge resize that returns the new width, or -1 for no change. Example: Column 2,
        /// Width 3 (last column 4), pointer column 7. Columns 5 to 7 are checked and, if free, the
        /// width becomes 6.
        /// </summary>
        private int GetResizedWidthRight(IGridExFrame gridExFrame, int targetColumn, int lastColumnOfTarget)
        {
            if (targetColumn > lastColumnOfTarget)
            {
                var draggedWidth = targetColumn - lastColumnOfTarget;
                var gridColumn = (lastColumnOfTarget + 1);
                return GetCellsResizedRightPositive(gridExFrame, draggedWidth, gridColumn);
            }

            if (targetColumn < lastColumnOfTarget)
            {
                // A frame at its minimal width keeps its right edge.
                if (gridExFrame.MinimalWidth >= gridExFrame.Width) { return -1; }

                var draggedWidth = lastColumnOfTarget - targetColumn;
                var gridColumn = lastColumnOfTarget;
                return GetCellsResizedRightNegative(gridExFrame, draggedWidth, gridColumn);
            }

            return -1;
        }

        private int GetCellsResizedRightPositive(IGridExFrame gridExFrame, int draggedWidth, int gridColumn)
        {
            if (!CanDrop(gridExFrame.Row, gridColumn, gridExFrame.Height, draggedWidth,
                    out var affectedCells, out _))
            {
                return -1;
            }

            return gridExFrame.Width + affectedCells.Select(p => p.X).Distinct().ToList().Count;
        }

        private int GetCellsResizedRightNegative(IGridExFrame gridExFrame, int draggedWidth,
            int gridColumn)
        {
            if (!CanDrop(gridExFrame.Row, gridColumn, gridExFrame.Height, draggedWidth,
                    out var affectedCells, out _))
            {
                return -1;
            }

            return gridExFrame.Width - affectedCells.Select(p => p.X).Distinct().ToList().Count;
        }

        #endregion

        #region GridCells, Placeholder

        /// <summary>
        /// Rows and columns get equal star sizes, so every cell takes the same share of the
        /// control's size.
        /// </summary>
        private void CreateGrid()
        {
            CreateRows();
            CreateColumns();
            CreateCells();
        }

        private void CreateRows()
        {
            for (int i = 0; i < Rows; i++)
            {
                RowDefinitions.Add(new RowDefinition
                    { Height = new GridLength(1, GridUnitType.Star) });
            }
        }

        private void CreateColumns()
        {
            for (int i = 0; i < Columns; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition
                    { Width = new GridLength(1, GridUnitType.Star) });
            }
        }

        private void CreateCells()
        {
            for (int row = 0; row < Rows; row++)
            {
                for (int column = 0; column < Columns; column++)
                {
                    // One cell element per lattice position; these are what SetDragShadow paints.
                    // Each gets an automation id such as GridCellR2C5 for row 2, column 5.
                    var gridExCell = new GridExCell(this);
                    gridExCell.SetValue(AutomationProperties.AutomationIdProperty,
                        $"GridCellR{row}C{column}");
                    SetRow(gridExCell, row);
                    SetColumn(gridExCell, column);
                    Children.Add(gridExCell);
                }
            }
        }

        private void TogglePlaceholder()
        {
            // Shows the placeholder only while no container is on the grid.
            if (_placeholder is null) { return; }

            _placeholder.Visibility =
                _activeGridContainer.Any() ? Visibility.Hidden : Visibility.Visible;
        }

        private void HidePlaceholder()
        {
            if (_placeholder is null) { return; }

            // Hides it even if the grid is empty; used when an external drag enters.
            _placeholder.Visibility = Visibility.Hidden;
        }

        #endregion

        #region GridElements

        /// <summary>
        /// Places a frame that already carries its geometry, as when a GridFrames list is assigned.
        /// The frame is not added to GridFrames because it comes from that list, and its cells are
        /// marked without an overlap check.
        /// </summary>
        private void AttachElement(IGridExFrame gridFrame)
        {
            var container = new GridExContainer(gridFrame);
            var attachable = container.GridExAttachable;

            SetRow(container, gridFrame.Row);
            SetColumn(container, gridFrame.Column);
            SetRowSpan(container, gridFrame.Height);
            SetColumnSpan(container, gridFrame.Width);

            Children.Add(container);
            _activeGridContainer.Add(container);

            // IsActive is set true only for AttachableType.Once; the DetachElement overloads
            // always set it back to false.
            attachable.IsActive = (attachable.AttachableType == AttachableType.Once);

            // Subscribes so the frame can request its own removal; detaching unsubscribes again.
            gridFrame.OnDetachElement += DetachElement;
            UpdateCellOccupancy(gridFrame, true, false);
        }

        /// <summary>
        /// Places a dropped item at the drop cell with its default size. The frame is appended to
        /// the current GridFrames list in place, which does not raise GridFramesChangedCallback, so
        /// it is not attached a second time.
        /// </summary>
        private void AttachElement(IGridExAttachable gridExAttachable, int targetRow, int targetColumn)
        {
            var container = new GridExContainer(gridExAttachable);
            var attachable = container.GridExAttachable;
            var gridFrame = container.GridExFrame;

            SetRow(container, targetRow);
            SetColumn(container, targetColumn);
            SetRowSpan(container, gridFrame.DefaultHeight);
            SetColumnSpan(container, gridFrame.DefaultWidth);

            GridFrames.Add(gridFrame);
            Children.Add(container);
            _activeGridContainer.Add(container);

            attachable.IsActive = (attachable.AttachableType == AttachableType.Once);

            gridFrame.Row = targetRow;
            gridFrame.Column = targetColumn;
            gridFrame.Height = gridFrame.DefaultHeight;
            gridFrame.Width = gridFrame.DefaultWidth;

            gridFrame.OnDetachElement += DetachElement;
            // isNew makes the occupancy update use the default size, the same size just written to
            // the frame.
            UpdateCellOccupancy(gridFrame, true, true);
        }

        /// <summary>
        /// Called by DetachGridFrames: the frame stays in its list and keeps its size, and the
        /// caller toggles the placeholder afterwards.
        /// </summary>
        private void DetachElement(IGridExFrame gridFrame)
        {
            // Frames without an active container are ignored, so a second detach returns at once.
            if (!TryGetContainer(gridFrame, out var gridContainer)) { return; }

            gridContainer.GridExAttachable.IsActive = false;
            gridFrame.OnDetachElement -= DetachElement;

            Children.Remove(gridContainer);
            _activeGridContainer.Remove(gridContainer);

            UpdateCellOccupancy(gridFrame, false, false);
        }

        /// <summary>
        /// Full removal: cells are freed at the current size, the size is optionally reset to the
        /// default, then the frame leaves GridFrames and the container leaves the grid.
        /// </summary>
        private void DetachElement(IGridExFrame gridFrame, bool resetSize)
        {
            if (!TryGetContainer(gridFrame, out var gridContainer)) { return; }

            gridContainer.GridExAttachable.IsActive = false;

            // Must run before the size reset, otherwise the cleared cells would be those of the
            // default size rather than the ones actually covered.
            UpdateCellOccupancy(gridFrame, false, false);

            if (resetSize)
            {
                gridFrame.Height = gridFrame.DefaultHeight;
                gridFrame.Width = gridFrame.DefaultWidth;
            }

            gridFrame.OnDetachElement -= DetachElement;
            GridFrames.Remove(gridFrame);

            Children.Remove(gridContainer);
            _activeGridContainer.Remove(gridContainer);

            TogglePlaceholder();
        }

        #endregion

        #region private methods

        private bool TryGetContainer(Point mousePosition, out GridExContainer gridContainer)
        {
            // A hit on any element inside a container resolves to that container through its
            // visual ancestors; a hit on a lattice cell yields false.
            var hitResult = VisualTreeHelper.HitTest(this, mousePosition);
            gridContainer = hitResult.VisualHit as GridExContainer;
            if ((hitResult.VisualHit is not GridExContainer))
            {
                gridContainer =
                    hitResult.VisualHit.GetVisualAncestor<GridExContainer>();
            }

            return gridContainer != null;
        }

        private bool TryGetContainer(IGridExFrame gridExFrame,
            out GridExContainer gridContainer)
        {
            // Matches by the frame's Equals and returns the first active container whose frame
            // equals the argument.
            gridContainer =
                _activeGridContainer.FirstOrDefault(c => c.GridExFrame.Equals(gridExFrame));

            return gridContainer != null;
        }

        /// <summary>
        /// Writes isOccupied over the frame's rectangle; isNew selects the default size instead of
        /// the current one. Example: Row 1, Column 2, Height 2, Width 3 sets rows 1 to 2 in columns
        /// 2 to 4. A rectangle reaching past the table throws, which both attach paths catch and
        /// report through OnError.
        /// </summary>
        private void UpdateCellOccupancy(IGridExFrame gridFrame,
            bool isOccupied, bool isNew)
        {
            var row = gridFrame.Row;
            var column = gridFrame.Column;
            var height = isNew ? gridFrame.DefaultHeight : gridFrame.Height;
            var width = isNew ? gridFrame.DefaultWidth : gridFrame.Width;

            for (var r = row; r < row + height; r++)
            {
                for (var c = column; c < column + width; c++)
                {
                    _cellOccupancy[r, c] = isOccupied;
                }
            }
        }

        private void CleanDragCache()
        {
            // Restores the state before any DragOver, so the next drag resolves its item again and
            // always evaluates its first cell.
            _draggedAttachable = null;
            _draggedAttachableRow = -1;
            _draggedAttachableColumn = -1;
        }

        /// <summary>
        /// Repaints from scratch: the previous shadow is removed, then each cell element is matched
        /// against both lists by row and column. Blocked cells are painted after free ones, so
        /// InvalidShadowBrush wins where a cell appears in both, and a null occupiedCells paints
        /// only the valid shadow.
        /// </summary>
        private void SetDragShadow(List<GridExPoint> affectedCells,
            List<GridExPoint> occupiedCells)
        {
            RemoveDragShadow();

            foreach (var child in Children)
            {
                if (child is not GridExCell gridExCell) { continue; }

                var row = GetRow(gridExCell);
                var column = GetColumn(gridExCell);

                foreach (var cell in affectedCells)
                {
                    if ((row == cell.Y) && (column == cell.X))
                    {
                        _shadowedCells.Add(gridExCell);
                        gridExCell.Background = ShadowBrush;
                    }
                }

                if (occupiedCells == null) { continue; }

                foreach (var cell in occupiedCells)
                {
                    if ((row == cell.Y) && (column == cell.X))
                    {
                        _shadowedCells.Add(gridExCell);
                        gridExCell.Background = InvalidShadowBrush;
                    }
                }
            }
        }

        private void RemoveDragShadow()
        {
            foreach (var cell in _shadowedCells)
            {
                // Only cells painted by SetDragShadow are reset, and they go back to Transparent.
                cell.Background = Brushes.Transparent;
            }

            _shadowedCells.Clear();
        }

        private void SetHitType(Point mousePosition, GridExContainer targetElement)
        {
            // No container means HitType.None; otherwise GridExHelper.GetHitType classifies the
            // pointer from its position and the container's distances.
            if (targetElement == null)
            {
                _mouseHitType = HitType.None;
                return;
            }

            _mouseHitType =
                GridExHelper.GetHitType(mousePosition, this.GetElementDistance(targetElement));
        }

        private void CompleteDragDrop()
        {
            // Also runs when no adjustment is active, in which case only the cursor and flags are
            // reset. The adjusting flag is cleared before _gridExDragInfo is dropped, since that
            // field is the only reference to the dragged visual.
            TryDisableIsCurrentlyAdjusting();
            // Unlocks every visual, including the dragged one that was never locked.
            UnlockVisual();
            ResetMouseCursor();
            _gridExDragInfo = null;
            _dragInProgress = false;
        }

        private void TryDisableIsCurrentlyAdjusting()
        {
            if (_gridExDragInfo?.DraggedExContainer.GridExFrame.Visual != null)
            {
                _gridExDragInfo.DraggedExContainer.GridExFrame.Visual.IsAdjusting = false;
            }
        }

        /// <summary>
        /// isInvalid forces the No cursor for a blocked move; otherwise the cursor follows the hit
        /// type, for example SizeWE for a left or right edge. The property is assigned only when it
        /// changes.
        /// </summary>
        private void SetMouseCursor(bool isInvalid = false)
        {
            var cursor = Cursors.Arrow;
            if (isInvalid)
            {
                cursor = Cursors.No;
            }
            else
            {
                switch (_mouseHitType)
                {
                    case HitType.None:
                        cursor = Cursors.Arrow;
                        break;
                    case HitType.Body:
                        cursor = Cursors.SizeAll;
                        break;
                    case HitType.UL:
                    case HitType.LR:
                        cursor = Cursors.SizeNWSE;
                        break;
                    case HitType.UR:
                    case HitType.LL:
                        cursor = Cursors.SizeNESW;
                        break;
                    case HitType.R:
                    case HitType.L:
                        cursor = Cursors.SizeWE;
                        break;
                    case HitType.B:
                    case HitType.T:
                        cursor = Cursors.SizeNS;
                        break;
                }
            }

            if (Cursor != cursor)
            {
                Cursor = cursor;
            }
        }

        private void ResetMouseCursor()
        {
            // A null container forces HitType.None, so the cursor returns to the arrow; the point
            // is not used.
            SetHitType(new Point(), null);
            SetMouseCursor();
        }

        private List<IGridExVisual> GetVisualsExcept(IGridExVisual gridExVisual)
        {
            // Visuals of all active containers, minus nulls and the given one. Passing null
            // removes nothing extra, which UnlockVisual relies on.
            return _activeGridContainer
                .Select(x => x.GridExFrame.Visual)
                .Where(x => x != null)
                .Where(x => x != gridExVisual)
                .ToList();
        }

        private void LockVisual(List<IGridExVisual> gridExVisuals)
        {
            gridExVisuals.ForEach(gridExVisual => { gridExVisual.IsLocked = true; });
        }

        private void UnlockVisual()
        {
            GetVisualsExcept(null).ForEach(gridExVisual => { gridExVisual.IsLocked = false; });
        }

        /// <summary>
        /// Placement check shared by the drag preview, moving and every resize. An out-of-range
        /// rectangle fails with both lists empty; otherwise the result is true only when no cell is
        /// blocked. Each call also overwrites DragDropHelper.IsDragDropValid with its result.
        /// </summary>
        private bool CanDrop(int row, int column, int height, int width,
            out List<GridExPoint> affectedCells, out List<GridExPoint> occupiedCells)
        {
            affectedCells = new List<GridExPoint>();
            occupiedCells = new List<GridExPoint>();

            if (IsOutOfRange(row, column, height, width))
            {
                DragDropHelper.IsDragDropValid = false;
                return false;
            }

            CalculateAffectedCells(row, column, height, width, out affectedCells,
                out occupiedCells);

            DragDropHelper.IsDragDropValid = !occupiedCells.Any();
            return DragDropHelper.IsDragDropValid;
        }

        private bool IsOutOfRange(int row, int column, int height, int width)
        {
            // Checks only the far edges. Example: with 24 rows, row 22 with height 3 ends at 25,
            // which is out of range. Negative starts pass here and are caught per cell by
            // CalculateAffectedCells.
            if (row + height > Rows) { return true; }

            if (column + width > Columns) { return true; }

            return false;
        }

        /// <summary>
        /// Sorts every cell of the rectangle into free (affectedCells) or blocked (occupiedCells).
        /// A cell outside the lattice, such as one in a negative row, counts as blocked. Points are
        /// built as (column, row), so X is the column and Y the row.
        /// </summary>
        private void CalculateAffectedCells(int row, int column, int height, int width,
            out List<GridExPoint> affectedCells, out List<GridExPoint> occupiedCells)
        {
            affectedCells = new List<GridExPoint>();
            occupiedCells = new List<GridExPoint>();

            for (int r = row; r < row + height; r++)
            {
                for (int c = column; c < column + width; c++)
                {
                    if ((r < 0) || (r >= Rows) || (c < 0) || (c >= Columns))
                    {
                        occupiedCells.Add(new GridExPoint(c, r));
                    }
                    else if (_cellOccupancy[r, c])
                    {
                        occupiedCells.Add(new GridExPoint(c, r));
                    }
                    else
                    {
                        affectedCells.Add(new GridExPoint(c, r));
                    }
                }
            }
        }

        private bool IsSameDragOverTarget(int targetRow, int targetColumn)
        {
            // True only when both row and column match the last evaluated DragOver cell.
            return (_draggedAttachableRow == targetRow) && (_draggedAttachableColumn == targetColumn);
        }

        #endregion
    }
}
