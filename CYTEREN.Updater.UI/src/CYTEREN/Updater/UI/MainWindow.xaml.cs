using System.Windows;

namespace CYTEREN.Updater.UI
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The service reports a cancelled download as finished without error, which the view model
        /// would go on to install; the updater therefore closes once the service confirms the cancel.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            if (((MainViewModel)DataContext).CancelUpdateDownload())
            {
                Application.Current.Shutdown();
            }
        }
    }
}
