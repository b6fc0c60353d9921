/*
 * Code-behind for the confirm page; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace SYDENOR.Bootstrap.UI.Views
{
    public partial class ConfirmView : UserControl
    {
        public ConfirmView()
        {
            InitializeComponent();
        }
    }
}
