/*
 * Acts as the WiX managed bootstrapper application: Run takes a silent path when the command asks
 * for no display, and otherwise builds the WPF app, sets the culture and shows the main window. In
 * each path that does not throw, engine detection is started, the splash screen closed, the chosen
 * work carried out, any recorded error logged, and the engine told to quit with the result held in
 * BootstrapperData. The engine callbacks below log their arguments and pass them to that same
 * BootstrapperData through the static Dispatcher. Only the windowed path assigns that Dispatcher.
 */
using SYDENOR.Bootstrap.UI.Utils;
using SYDENOR.Bootstrap.UI.ViewModels;
using SYDENOR.Bootstrap.UI.Views;
using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;

namespace SYDENOR.Bootstrap.UI
{
    public class CustomBootstrapper : BootstrapperApplication
    {
        /// <summary>
        /// Shared state for the whole run. Run creates it first, the view models are built on it,
        /// and every engine callback below feeds it. Its Result becomes the exit code passed to
        /// Engine.Quit.
        /// </summary>
        private BootstrapperData _bootstrapperData;

        /// <summary>
        /// Static so the callbacks can reach the main window's dispatcher. It stays null in the
        /// silent and no-window paths, where the callbacks still go through Dispatcher.TryInvoke.
        /// </summary>
        public static Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Each branch wraps its work so that a thrown exception is logged at Error level and the
        /// engine quits with exit code 400 instead of Result.
        /// </summary>
        protected override async void Run()
        {
            _bootstrapperData = new BootstrapperData(this);
            if (ShouldInstallSilent())
            {
                try
                {
                    // There is no page to choose an action on, so the view model is given the
                    // action from the command line.
                    var silentViewModel = new SilentViewModel(_bootstrapperData, Command.Action);
                    // Detection is started before executing; its callbacks report into the
                    // BootstrapperData that the view model was built on.
                    Engine.Detect();
                    Engine.CloseSplashScreen();

                    await silentViewModel.ExecuteAsync();

                    // Only a non-empty ErrorMessage is logged; the exit code comes from Result
                    // either way.
                    LogPresentError();
                    Engine.Quit(_bootstrapperData.Result);
                }
                catch (Exception ex)
                {
                    Engine.Log(LogLevel.Error, ex.Message);
                    Engine.Quit(400);
                }
            }
            else
            {
                // The culture is set before the window is built so its bindings start out in the
                // chosen language. The App holds the LocalizationResource provider they bind to.
                new App().InitializeComponent();
                LocalizationManager.InitializeCulture();
                var window = GetMainView(_bootstrapperData);
                if (window != null)
                {
                    try
                    {
                        // Stored before Detect is called, so the detect callbacks already have a
                        // dispatcher to hand their work to.
                        Dispatcher = window.Dispatcher;
                        window.Show();
                        // Detection starts only after the window is shown, so its results reach a
                        // live view.
                        Engine.Detect();
                        Engine.CloseSplashScreen();

                        // Blocks here running the window's message loop until the Closed handler
                        // calls InvokeShutdown. Only then does Run go on to log and quit.
                        Dispatcher.Run();

                        LogPresentError();
                        Engine.Quit(_bootstrapperData.Result);
                    }
                    catch (Exception ex)
                    {
                        Engine.Log(LogLevel.Error, ex.Message);
                        Engine.Quit(400);
                    }
                }
                else
                {
                    // No window was made, either for an uninstall or because creating the view
                    // failed; the requested action runs here without an interface.
                    try
                    {
                        var silentViewModel = new SilentViewModel(_bootstrapperData, Command.Action);
                        Engine.Detect();
                        Engine.CloseSplashScreen();
                        await silentViewModel.ExecuteAsync();
                        LogPresentError();
                        Engine.Quit(_bootstrapperData.Result);
                    }
                    catch (Exception ex)
                    {
                        Engine.Log(LogLevel.Error, ex.Message);
                        Engine.Quit(400);
                    }
                }
            }
        }

        protected override void OnDetectBegin(DetectBeginEventArgs args)
        {
            Engine.Log(LogLevel.Debug, $"OnDetectBegin => Installed: {args.Installed} PackageCount: {args.PackageCount}");

            // Every callback follows this pattern: log the arguments at debug level, then hand
            // them to the matching BootstrapperData method through Dispatcher.TryInvoke.
            Dispatcher.TryInvoke(() => _bootstrapperData.OnDetectBegin(args));
        }

        protected override void OnDetectMsiFeature(DetectMsiFeatureEventArgs args)
        {
            Engine.Log(LogLevel.Debug, $"OnDetectMsiFeature => PackageId: {args.PackageId} FeatureId: {args.FeatureId} State: {args.State}");

            Dispatcher.TryInvoke(() => _bootstrapperData.OnDetectMsiFeature(args));
        }

        protected override void OnDetectRelatedMsiPackage(DetectRelatedMsiPackageEventArgs args)
        {
            Engine.Log(LogLevel.Debug,
                $"OnDetectRelatedMsiPackage => PackageId: {args.PackageId} ProductCode: {args.ProductCode} PerMachine: {args.PerMachine} Version: {args.Version} Operation: {args.Operation}");

            Dispatcher.TryInvoke(() => _bootstrapperData.OnDetectRelatedMsiPackage(args));
        }

        protected override void OnDetectRelatedBundle(DetectRelatedBundleEventArgs args)
        {
            Engine.Log(LogLevel.Debug,
                $"OnDetectRelatedBundle => ProductCode: {args.ProductCode} RelationType: {args.RelationType} BundleTag: {args.BundleTag} PerMachine: {args.PerMachine} Version: {args.Version} Operation: {args.Operation}");

            Dispatcher.TryInvoke(() => _bootstrapperData.OnDetectRelatedBundle(args));
        }

        protected override void OnDetectPackageComplete(DetectPackageCompleteEventArgs args)
        {
            Engine.Log(LogLevel.Debug, $"OnDetectPackageComplete => PackageId: {args.PackageId} State: {args.State}");

            Dispatcher.TryInvoke(() => _bootstrapperData.OnDetectPackageComplete(args));
        }

        protected override void OnDetectComplete(DetectCompleteEventArgs args)
        {
            Engine.Log(LogLevel.Debug, "OnDetectComplete");

            Dispatcher.TryInvoke(() => _bootstrapperData.OnDetectComplete(args));
        }

        protected override void OnPlanBegin(PlanBeginEventArgs args)
        {
            Engine.Log(LogLevel.Debug, $"OnPlanBegin => PackageCount: {args.PackageCount}");

            Dispatcher.TryInvoke(() => _bootstrapperData.OnPlanBegin(args));
        }

        protected override void OnPlanMsiFeature(PlanMsiFeatureEventArgs args)
        {
            Engine.Log(LogLevel.Debug,
                $"OnPlanMsiFeature => PackageId: {args.PackageId} FeatureId: {args.FeatureId} State: {args.State}");

            Dispatcher.TryInvoke(() => _bootstrapperData.OnPlanMsiFeature(args));
        }

        protected override void OnPlanPackageBegin(PlanPackageBeginEventArgs args)
        {
            Engine.Log(LogLevel.Debug, $"OnPlanPackageBegin => PackageId: {args.PackageId} State: {args.State}");

            Dispatcher.TryInvoke(() => _bootstrapperData.OnPlanPackageBegin(args));
        }

        protected override void OnPlanComplete(PlanCompleteEventArgs args)
        {
            Engine.Log(LogLevel.Debug, "OnPlanComplete");

            Dispatcher.TryInvoke(() => _bootstrapperData.OnPlanComplete(args));
        }

        protected override void OnApplyComplete(ApplyCompleteEventArgs args)
        {
            Engine.Log(LogLevel.Debug, $"OnApplyComplete => Restart: {args.Restart}");

            Dispatcher.TryInvoke(() => _bootstrapperData.OnApplyComplete(args));
        }

        protected override void OnExecutePackageBegin(ExecutePackageBeginEventArgs args)
        {
            Engine.Log(LogLevel.Debug,
                $"OnExecutePackageBegin => PackageId: {args.PackageId} ShouldExecute: {args.ShouldExecute}");

            Dispatcher.TryInvoke(() => _bootstrapperData.OnExecutePackageBegin(args));
        }

        protected override void OnProgress(ProgressEventArgs args)
        {
            Engine.Log(LogLevel.Debug,
                $"OnProgress => ProgressPercentage: {args.ProgressPercentage} OverallPercentage: {args.OverallPercentage}");

            Dispatcher.TryInvoke(() => _bootstrapperData.OnProgress(args));
        }

        protected override void OnError(ErrorEventArgs args)
        {
            // Logged at Standard rather than Debug level, unlike the other callbacks.
            Engine.Log(LogLevel.Standard,
                $"OnError => ErrorType: {args.ErrorType} PackageId: {args.PackageId} ErrorCode: {args.ErrorCode} ErrorMessage: {args.ErrorMessage}");

            Dispatcher.TryInvoke(() => _bootstrapperData.OnError(args));
        }

        private bool ShouldInstallSilent()
        {
            // True only for Display.None; any other display level takes the windowed branch.
            return Command.Display == Display.None;
        }

        /// <summary>
        /// Writes the error text gathered in BootstrapperData to the engine log at Error level, and
        /// does nothing when it is null or empty. It is called just before each Quit that passes
        /// Result.
        /// </summary>
        private void LogPresentError()
        {
            var error = _bootstrapperData.ErrorMessage;
            if (!string.IsNullOrEmpty(error))
            {
                Engine.Log(LogLevel.Error, error);
            }
        }

        /// <summary>
        /// Returns null for an Uninstall action, so uninstall always runs without a window. It also
        /// returns null when building the view model or the window throws.
        /// </summary>
        private Window GetMainView(BootstrapperData bootstrapperData)
        {
            Window window = null;

            try
            {
                if (Command.Action != LaunchAction.Uninstall)
                {
                    var mainViewModel = new MainViewModel(bootstrapperData);
                    window = new MainView(mainViewModel);
                    // Closing the window ends the message loop so Run logs and quits with the
                    // current result; an apply that has not finished is not waited for.
                    window.Closed += (_, _) => { window.Dispatcher.InvokeShutdown(); };
                }
            }
            catch (Exception ex)
            {
                Engine.Log(LogLevel.Error, $"View could not be created: {ex.Message}");
                // Quit is requested here with 404, yet the null return still sends Run into its
                // no-window branch.
                Engine.Quit(404);
            }

            return window;
        }
    }
}
