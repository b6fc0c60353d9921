/*
 * Main installer window; it loads its XAML and binds to the view model passed in.
 */
using System.Windows;

namespace SYDENOR.Bootstrap.UI.Views
{
    public partial class MainView : Window
    {
        public MainView(object dataContext)
        {
            InitializeComponent();
            DataContext = dataContext;
        }
    }
}
