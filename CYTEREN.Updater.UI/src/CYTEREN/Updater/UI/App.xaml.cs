using System.Windows;
using CYTEREN.Updater.UI.Utils;
using Grpc.Net.Client;
using NLog;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Updater.UI
{
    /// <summary>
    /// Started by the client's UpdateService with -s&lt;serverVersion&gt; -h&lt;host&gt; [-a&lt;appChannel&gt;]
    /// [-u&lt;updaterChannel&gt;]; talks to the updater service on this machine at the port it wrote to the registry.
    /// </summary>
    public partial class App : Application
    {
        private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            NLogConfigurator.Configure("CYTEREN GmbH", "CYTEREN.Updater.UI", false, 5);

            // Each argument is a letter after '-' with its value directly behind it; an unknown or
            // empty channel stays Unspecified and a missing server version stays null.
            string? Argument(char name) => e.Args.LastOrDefault(arg => arg.Length >= 2 && arg[0] == '-' && arg[1] == name)?[2..];
            ReleaseChannel Channel(char name) => Enum.TryParse(Argument(name), true, out ReleaseChannel channel) ? channel : ReleaseChannel.Unspecified;

            Version.TryParse(Argument('s'), out var serverVersion);
            Logger.Info($"Started for server version {serverVersion} of host {Argument('h')}");

            var grpcChannel = GrpcChannel.ForAddress($"http://127.0.0.1:{RegistryUtils.ReadFromRegistry("WebPort")}");
            var viewModel = new MainViewModel(new Update.UpdateClient(grpcChannel));

            MainWindow = new MainWindow { DataContext = viewModel };
            MainWindow.Show();

            await viewModel.InitializeAsync(serverVersion, Channel('a'), Channel('u'));
        }
    }
}
