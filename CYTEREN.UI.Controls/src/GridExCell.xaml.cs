/*
 * Cell view whose data bindings resolve against the GridEx it is given.
 */
namespace CYTEREN.UI.Controls;

public partial class GridExCell
{
    public GridExCell(GridEx gridEx)
    {
        InitializeComponent();

        DataContext = gridEx;
    }
}
