/*
 * A Grid that splits itself into equal star-sized rows and columns and places one resolved view
 * per workspace frame. OnInitialized builds Rows by Columns cell definitions a single time.
 * Assigning a new WorkspaceFrames collection runs the change callback, which replaces the
 * cancellation source, clears the children and adds a view for each frame. Each view is positioned
 * and spanned by its frame's Row, Column, Height and Width.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace CYTEREN.UI.Controls;

public class WorkspaceGrid : Grid
{
    /// <summary>
    /// Rows and Columns default to 24 and are read only during initialization, so changing them
    /// later does not rebuild the definitions.
    /// </summary>
    public static readonly DependencyProperty RowsProperty = DependencyProperty.Register(
        nameof(Rows), typeof(int), typeof(WorkspaceGrid),
        new FrameworkPropertyMetadata(24));

    public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(
        nameof(Columns), typeof(int), typeof(WorkspaceGrid),
        new FrameworkPropertyMetadata(24));

    public static readonly DependencyProperty WorkspaceFramesProperty = DependencyProperty.Register(
        nameof(WorkspaceFrames), typeof(IEnumerable<IWorkspaceFrame>), typeof(WorkspaceGrid),
        new FrameworkPropertyMetadata(null, FramesChangedCallback));
    
    /// <summary>
    /// Cancellation source for the latest frames update, replaced on every new WorkspaceFrames
    /// value.
    /// </summary>
    private CancellationTokenSource? _framesCts;

    public int Rows
    {
        get { return (int)GetValue(RowsProperty); }
        set { SetValue(RowsProperty, value); }
    }

    public int Columns
    {
        get { return (int)GetValue(ColumnsProperty); }
        set { SetValue(ColumnsProperty, value); }
    }

    public IEnumerable<IWorkspaceFrame> WorkspaceFrames
    {
        get { return (IEnumerable<IWorkspaceFrame>)GetValue(WorkspaceFramesProperty); }
        set { SetValue(WorkspaceFramesProperty, value); }
    }

    private static void FramesChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        // The same instance means no work; items later added to an existing collection are not
        // picked up, since only a newly assigned value reaches this callback.
        if (ReferenceEquals(e.OldValue, e.NewValue))
        {
            return;
        }

        WorkspaceGrid workspaceGrid = (WorkspaceGrid)obj;
        // Cancels the token handed to the previous update before this one starts.
        CancellationToken token = RefreshCancelToken(workspaceGrid);

        if (e.OldValue is IEnumerable<IWorkspaceFrame>)
        {
            // Clear removes every child, including children that were not added from frames.
            workspaceGrid.DetachFrames(token);
        }

        if (e.NewValue is IEnumerable<IWorkspaceFrame> workspaceFrames)
        {
            workspaceGrid.AttachFrames(workspaceFrames, token);
        }
    }

    private static CancellationToken RefreshCancelToken(WorkspaceGrid grid)
    {
        try
        {
            // The finally clears the field even if Cancel throws from a registered callback, so a
            // disposed source is not kept.
            grid._framesCts?.Cancel();
            grid._framesCts?.Dispose();
        }
        finally
        {
            grid._framesCts = null;
        }

        grid._framesCts = new CancellationTokenSource();
        return grid._framesCts.Token;
    }

    private void DetachFrames(CancellationToken token)
    {
        if (token.IsCancellationRequested)
        {
            return;
        }

        Children.Clear();
    }

    private void AttachFrames(IEnumerable<IWorkspaceFrame> workspaceFrames, CancellationToken token)
    {
        foreach (IWorkspaceFrame frame in workspaceFrames)
        {
            if (token.IsCancellationRequested)
            {
                break;
            }

            // A frame whose view resolves to null is skipped, which leaves its cells empty.
            UIElement? gridExElement = ViewLocatorEx.ResolveViewForViewModel(frame, null, null);

            if (gridExElement == null)
            {
                continue;
            }

            // Height and Width are spans in cells: Row 2, Column 3, Height 4, Width 6 covers rows
            // 2 to 5 and columns 3 to 8.
            SetRow(gridExElement, frame.Row);
            SetColumn(gridExElement, frame.Column);
            SetRowSpan(gridExElement, frame.Height);
            SetColumnSpan(gridExElement, frame.Width);

            if (token.IsCancellationRequested)
            {
                break;
            }

            Children.Add(gridExElement);
        }
    }

    protected override void OnInitialized(System.EventArgs e)
    {
        // Definitions are built after XAML has set Rows and Columns and before base.OnInitialized
        // raises Initialized; a count of zero or less creates none.
        CreateGrid();
        base.OnInitialized(e);
    }

    private void CreateGrid()
    {
        CreateRows();

        CreateColumns();
    }

    private void CreateRows()
    {
        for (int x = 0; x < Rows; x++)
        {
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        }
    }

    private void CreateColumns()
    {
        for (int x = 0; x < Columns; x++)
        {
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        }
    }
}
