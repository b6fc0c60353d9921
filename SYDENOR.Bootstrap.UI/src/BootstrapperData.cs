/*
 * Wraps a Burn bootstrapper engine for the installer UI. At construction it reads the bundle
 * manifest next to the assembly into a list of packages, each with its feature tree. Each engine
 * callback then goes through an On* method that first updates that model and then raises a
 * matching event. Detection callbacks fill in package and feature states, DetectComplete turns
 * command-line arguments and detected states into requested states and engine variables, and the
 * Plan callbacks copy those requests into the engine's planning arguments. InstallationState and
 * ProductInstallationState are published through replaying subjects, and a successful plan starts
 * Apply at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Xml.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SYDENOR.Bootstrap.UI.Models;
using SYDENOR.Bootstrap.UI.Utils;
using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;

namespace SYDENOR.Bootstrap.UI
{
	public class BootstrapperData
	{
		private const string ManifestNamespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";
		/// <summary>
		/// Names of Burn numeric variables kept on the engine. The Install* properties below read
		/// and write them directly, so whatever is written there is what the engine holds for them.
		/// </summary>
		private const string BurnBundleInstallLevelVariable = "INSTALLLEVEL";
		private const string BurnBundleInstallTapiVariable = "INSTALLTAPI";
		private const string BurnBundleInstallFaxPrinterVariable = "INSTALLFAXPRINTER";
		private const string BurnBundleInstallOutlookAddInVariable = "INSTALLOUTLOOKADDIN";
		private const string BurnBundleInstallUpdaterVariable = "INSTALLUPDATER";

		private const string BurnBundleIsRequiredGhostScriptInstalledVariable = "IsRequiredGhostScriptInstalled";
		private const string BurnBundleDocPrintProVersionVariable = "DocPrintProVersion";

		private readonly BootstrapperApplication _bootstrapperApplication;

		/// <summary>
		/// A ReplaySubject with a buffer of one replays the latest state to each new subscriber, so
		/// a view that subscribes after detection still receives the current value.
		/// </summary>
		private readonly ISubject<ProductInstallationState>
			_productInstallationStateChanged = new ReplaySubject<ProductInstallationState>(1);

		private readonly ISubject<InstallationState> _installStateChanged = new ReplaySubject<InstallationState>(1);

		private ProductInstallationState _productInstallationState;
		private InstallationState _installState;

		public BootstrapperData(BootstrapperApplication bootstrapperApplication)
		{
			this._bootstrapperApplication = bootstrapperApplication;
			// ApplicationData parses the manifest file again on each access, so it is read once
			// here and passed to both setup steps.
			var bundleManifest = this.ApplicationData;
			// Null only means the assembly directory could not be determined or the root element
			// did not match. A missing file makes StreamReader throw FileNotFoundException on its
			// own.
			if (bundleManifest == null)
			{
				throw new FileNotFoundException("BootstrapperApplicationData.xml was not found.");
			}

			// Starts as the command-line action. PlanAction overwrites it with whatever action is
			// planned later.
			this.PlannedAction = this.Command.Action;
			this.DisplayName = bundleManifest.Element(XName.Get("WixBundleProperties", ManifestNamespace))
				?.Attribute("DisplayName")
				?.Value;
			this.IsArm64 = NativeUtils.IsArm64();

			// SetBundlePackages must run before AssociateFeatures, which looks up each feature's
			// package in BundlePackages.
			this.SetBundlePackages(bundleManifest);
			this.AssociateFeatures(bundleManifest);
		}

		private XElement ApplicationData
		{
			get
			{
				var directoryName = Path.GetDirectoryName(this.GetType().Assembly.Location);
				if (directoryName == null)
				{
					return null;
				}

				using (var reader = new StreamReader(Path.Combine(directoryName, "BootstrapperApplicationData.xml")))
				{
					// Returns null when the document root is not BootstrapperApplicationData in
					// the manifest namespace. The constructor reports that case as a missing file.
					return XDocument.Parse(reader.ReadToEnd()).Element(XName.Get("BootstrapperApplicationData", ManifestNamespace));
				}
			}
		}

		public long InstallLevel
		{
			get
			{
				// Defaults to 1 when the bundle does not define the variable. Writing through the
				// setter sets it on the engine.
				return this._bootstrapperApplication.Engine.NumericVariables.Contains(BurnBundleInstallLevelVariable)
					? (long)this._bootstrapperApplication.Engine.NumericVariables[BurnBundleInstallLevelVariable]
					: 1;
			}
			set
			{
				this._bootstrapperApplication.Engine.NumericVariables[BurnBundleInstallLevelVariable] = value;
			}
		}

		public long InstallTapi
		{
			get
			{
				return this._bootstrapperApplication.Engine.NumericVariables.Contains(BurnBundleInstallTapiVariable)
					? (long)this._bootstrapperApplication.Engine.NumericVariables[BurnBundleInstallTapiVariable]
					: 1;
			}
			set
			{
				this._bootstrapperApplication.Engine.NumericVariables[BurnBundleInstallTapiVariable] = value;
			}
		}

		public long InstallFaxPrinter
		{
			get
			{
				// On ARM64 the fax printer is forced off both ways: the getter reports 0 without
				// reading the variable, and the setter stores 0 whatever value is passed.
				if (this.IsArm64)
				{
					return 0;
				}

				return this._bootstrapperApplication.Engine.NumericVariables.Contains(BurnBundleInstallFaxPrinterVariable)
					? (long)this._bootstrapperApplication.Engine.NumericVariables[BurnBundleInstallFaxPrinterVariable]
					: 1;
			}
			set
			{
				this._bootstrapperApplication.Engine.NumericVariables[BurnBundleInstallFaxPrinterVariable] = this.IsArm64 ? 0 : value;
			}
		}

		public long InstallOutlookAddIn
		{
			get
			{
				// Same ARM64 rule as InstallFaxPrinter: reads give 0 and writes store 0.
				if (this.IsArm64)
				{
					return 0;
				}

				return this._bootstrapperApplication.Engine.NumericVariables.Contains(BurnBundleInstallOutlookAddInVariable)
					? (long)this._bootstrapperApplication.Engine.NumericVariables[BurnBundleInstallOutlookAddInVariable]
					: 1;
			}
			set
			{
				this._bootstrapperApplication.Engine.NumericVariables[BurnBundleInstallOutlookAddInVariable] = this.IsArm64 ? 0 : value;
			}
		}

		public long InstallUpdater
		{
			get
			{
				// Defaults to 1 like the other Install* flags. PreSelectPackages decides the real
				// value at DetectComplete.
				return this._bootstrapperApplication.Engine.NumericVariables.Contains(BurnBundleInstallUpdaterVariable)
					? (long)this._bootstrapperApplication.Engine.NumericVariables[BurnBundleInstallUpdaterVariable]
					: 1;
			}
			set
			{
				this._bootstrapperApplication.Engine.NumericVariables[BurnBundleInstallUpdaterVariable] = value;
			}
		}

		/// <summary>
		/// Set only in PreSelectPackages from a registry scan, so it stays false until
		/// DetectComplete has handled the updater package.
		/// </summary>
		public bool IsUpdaterPresent { get; private set; }

		public bool IsArm64 { get; private set; }

		public bool IsRequiredGhostScriptInstalled
		{
			get
			{
				// A missing variable counts as not installed, and any positive value counts as
				// installed.
				if (!this._bootstrapperApplication.Engine.NumericVariables.Contains(BurnBundleIsRequiredGhostScriptInstalledVariable))
				{
					return false;
				}

				return (long)this._bootstrapperApplication.Engine.NumericVariables[BurnBundleIsRequiredGhostScriptInstalledVariable] > 0;
			}
		}

		public string DocPrintProVersion
		{
			get
			{
				// Returns an empty string when the variable is undefined, which
				// IsDocPrintProSufficient treats as an insufficient version.
				return this._bootstrapperApplication.Engine.StringVariables.Contains(BurnBundleDocPrintProVersionVariable)
					? this._bootstrapperApplication.Engine.StringVariables[BurnBundleDocPrintProVersionVariable]
					: string.Empty;
			}
			set
			{
				this._bootstrapperApplication.Engine.StringVariables[BurnBundleDocPrintProVersionVariable] = value;
			}
		}

		public ProductInstallationState ProductInstallationState
		{
			get => this._productInstallationState;
			// Every assignment is pushed to subscribers, even when the value is unchanged.
			private set
			{
				this._productInstallationState = value;
				this._productInstallationStateChanged.OnNext(value);
			}
		}

		public InstallationState InstallationState
		{
			get => this._installState;
			// Public, so the UI can set it directly. As with ProductInstallationState, each write
			// is published.
			set
			{
				this._installState = value;
				this._installStateChanged.OnNext(value);
			}
		}

		/// <summary>
		/// AsObservable hides the subject, so callers can subscribe but cannot push values.
		/// </summary>
		public IObservable<ProductInstallationState>
			ProductInstallationStateChanged => this._productInstallationStateChanged.AsObservable();

		public IObservable<InstallationState> InstallationStateChanged => this._installStateChanged.AsObservable();

		public Command Command => this._bootstrapperApplication.Command;

		public string DisplayName { get; }
		public string ErrorMessage { get; private set; }
		public List<BundlePackage> BundlePackages { get; private set; }

		public Version NewerProductInstalledVersion { get; private set; }

		/// <summary>
		/// Read by the plan callbacks to choose their defaults. It reaches the engine only through
		/// PlanAction.
		/// </summary>
		public LaunchAction PlannedAction { get; set; }
		public bool IsUpgrade { get; set; }

		/// <summary>
		/// Holds the engine status code of a failed plan or of the finished apply. It stays 0 until
		/// one of those happens.
		/// </summary>
		public int Result { get; private set; }

		public event EventHandler<DetectBeginEventArgs> DetectBegin;

		/// <summary>
		/// Each On* method below updates the model first and then raises its event, so handlers
		/// already see the updated state.
		/// </summary>
		public void OnDetectBegin(DetectBeginEventArgs e)
		{
			this.SetInstallationStateOnDetectBegin(e);
			this.DetectBegin?.Invoke(this, e);
		}

		private void SetInstallationStateOnDetectBegin(DetectBeginEventArgs e)
		{
			this.InstallationState = InstallationState.Detecting;
			// A related-bundle callback later in detection may raise this state further.
			this.ProductInstallationState = e.Installed
				? ProductInstallationState.Installed
				: ProductInstallationState.NotInstalled;
		}

		public event EventHandler<DetectMsiFeatureEventArgs> DetectMsiFeature;

		public void OnDetectMsiFeature(DetectMsiFeatureEventArgs e)
		{
			this.SetFeatureDetectedState(e);
			this.DetectMsiFeature?.Invoke(this, e);
		}

		private void SetFeatureDetectedState(DetectMsiFeatureEventArgs e)
		{
			// Both lookups use FirstOrDefault, so callbacks for packages or features not in
			// BundlePackages, such as filtered-out prerequisites, are ignored.
			var package = this.BundlePackages.FirstOrDefault(p => p.Package == e.PackageId);
			var feature = package?.Features.FirstOrDefault(f => f.Feature == e.FeatureId);
			// Only an Unknown state is filled in, so a Local state set earlier by
			// SetRelatedFeatureDetectedState is kept.
			if (feature?.State == FeatureState.Unknown)
			{
				this._bootstrapperApplication.Engine.Log(
					LogLevel.Standard,
					$"Detected unknown feature ({feature.Feature}), set state {e.State}");
				feature.State = e.State;
			}
		}

		public event EventHandler<DetectRelatedMsiPackageEventArgs> DetectRelatedMsiPackage;

		public void OnDetectRelatedMsiPackage(DetectRelatedMsiPackageEventArgs e)
		{
			this.SetRelatedFeatureDetectedState(e);
			this.DetectRelatedMsiPackage?.Invoke(this, e);
		}

		private void SetRelatedFeatureDetectedState(DetectRelatedMsiPackageEventArgs e)
		{
			var package = this.BundlePackages.FirstOrDefault(p => p.Package == e.PackageId);
			if (package == null)
			{
				return;
			}

			// These three display-name checks mark the package Present when a related MSI product
			// is detected for it. InstallPackage later uses that Present state to keep the
			// component selected on an existing install.
			if (package.DisplayName.Contains("TAPI Integration"))
			{
				this._bootstrapperApplication.Engine.Log(
					LogLevel.Standard,
					$"Detected package ({package.Package}) set state to {PackageState.Present}");
				package.State = PackageState.Present;
			}

			if (package.DisplayName.Contains("CYTEREN App Fax Printer"))
			{
				this._bootstrapperApplication.Engine.Log(
					LogLevel.Standard,
					$"Detected package ({package.Package}) set state to {PackageState.Present}");
				package.State = PackageState.Present;
			}

			if (package.DisplayName.Contains("CYTEREN App Outlook Add-In"))
			{
				this._bootstrapperApplication.Engine.Log(
					LogLevel.Standard,
					$"Detected package ({package.Package}) set state to {PackageState.Present}");
				package.State = PackageState.Present;
			}

			foreach (var feature in package.Features)
			{
				// Queries Windows Installer for this feature within the related product's code.
				// Only Local changes the model, and other states leave the feature as it was.
				// Example: a feature installed locally by the related product becomes Local here,
				// and PreSelectFeatures then keeps it selected.
				var installState = new FeatureInstallation(feature.Feature, e.ProductCode).State;
				if (installState == InstallState.Local)
				{
					this._bootstrapperApplication.Engine.Log(
						LogLevel.Standard,
						$"Detected related feature ({feature.Feature}), set state {FeatureState.Local} ");
					feature.State = FeatureState.Local;
				}
			}
		}

		public event EventHandler<DetectRelatedBundleEventArgs> DetectRelatedBundle;

		public void OnDetectRelatedBundle(DetectRelatedBundleEventArgs e)
		{
			this.SetRelatedBundleDetectedState(e);
			this.DetectRelatedBundle?.Invoke(this, e);
		}

		private void SetRelatedBundleDetectedState(DetectRelatedBundleEventArgs e)
		{
			// Only install runs classify related bundles. For other actions
			// ProductInstallationState keeps the value set at DetectBegin.
			if (this.PlannedAction != LaunchAction.Install)
			{
				return;
			}

			var productInstallationState = ProductInstallationState.Unknown;
			// Downgrade means a newer bundle is present, so its version is recorded. MinorUpdate
			// and MajorUpgrade mean an older one is present. Any other operation leaves the
			// candidate Unknown.
			switch (e.Operation)
			{
				case RelatedOperation.Downgrade:
					this._bootstrapperApplication.Engine.Log(LogLevel.Debug, $"A higher version({e.Version}) is already installed");
					productInstallationState = ProductInstallationState.NewerVersionInstalled;
					this.NewerProductInstalledVersion = e.Version;
					break;
				case RelatedOperation.MinorUpdate:
				case RelatedOperation.MajorUpgrade:
					productInstallationState = ProductInstallationState.OlderVersionInstalled;
					break;
			}

			// Compares by enum declaration order, so the state can only move to a later-declared
			// value. With several related bundles, the highest-ranked report wins, and a weaker
			// later one cannot undo it.
			if (this.ProductInstallationState < productInstallationState)
			{
				this._bootstrapperApplication.Engine.Log(LogLevel.Standard, $"Override product install state to {productInstallationState}");
				this.ProductInstallationState = productInstallationState;
			}

			// Overwritten for each related bundle, so it reflects the last one reported, whether
			// or not the state above changed. SetInstallationStateOnDetectComplete treats it as
			// "installed".
			this.IsUpgrade = e.Operation == RelatedOperation.MajorUpgrade;
		}

		public event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete;

		public void OnDetectPackageComplete(DetectPackageCompleteEventArgs e)
		{
			this.SetPackageDetectedState(e);
			this.DetectPackageComplete?.Invoke(this, e);
		}

		private void SetPackageDetectedState(DetectPackageCompleteEventArgs e)
		{
			var package = this.BundlePackages.FirstOrDefault(p => p.Package == e.PackageId);
			// As with features, only Unknown is replaced, so a Present state set by
			// SetRelatedFeatureDetectedState survives.
			if (package?.State == PackageState.Unknown)
			{
				this._bootstrapperApplication.Engine.Log(
					LogLevel.Standard,
					$"Detected unknown package ({package.Package}), set state {e.State}");
				package.State = e.State;
			}
		}

		public event EventHandler<DetectCompleteEventArgs> DetectComplete;

		public void OnDetectComplete(DetectCompleteEventArgs e)
		{
			// When the helper returns true, DetectComplete is not raised. Either an uninstall has
			// already been planned or detection failed, and the UI learns of it through
			// InstallationState instead.
			if (this.SetInstallationStateOnDetectComplete(e))
			{
				return;
			}

			this.DetectComplete?.Invoke(this, e);
		}

		private bool SetInstallationStateOnDetectComplete(DetectCompleteEventArgs e)
		{
			// An upgrade counts as installed even when DetectBegin reported NotInstalled, so the
			// existing selection is carried over rather than everything defaulting on.
			var isAppInstalled = this.ProductInstallationState != ProductInstallationState.NotInstalled || this.IsUpgrade;
			this.ParseCmdLineArgs(out var addFeatures, out var removeFeatures);
			// Feature and package preselection share the same parsed lists. Features need an exact
			// name match, while packages match when their id starts with a list entry.
			this.PreSelectFeatures(isAppInstalled, addFeatures, removeFeatures);
			this.PreSelectPackages(isAppInstalled, addFeatures, removeFeatures);

			this.InstallationState = InstallationState.Detected;
			// An uninstall from the command line skips the UI and plans immediately.
			// OnPlanComplete then continues into Apply by itself.
			if (this.Command.Action == LaunchAction.Uninstall)
			{
				this._bootstrapperApplication.Engine.Log(LogLevel.Standard, "Invoke auto plan for uninstall");
				this.PlanAction(LaunchAction.Uninstall);
				return true;
			}

			if (BootstrapperUtils.ActionSucceeded(e.Status))
			{
				return false;
			}

			// Subscribers see Detected and then Failed in turn, because each assignment is
			// published.
			this.InstallationState = InstallationState.Failed;
			return true;
		}

		private void ParseCmdLineArgs(out List<string> addFeatures, out List<string> removeFeatures)
		{
			var commandLineArgs = this.Command.GetCommandLineArgs();
			addFeatures = new List<string>();
			removeFeatures = new List<string>();
			foreach (var arg in commandLineArgs)
			{
				// Matching is case-sensitive, and a single argument can carry a comma-separated
				// list. For example, "/ADDLOCAL=A,B" adds "A" and "B". Repeated arguments
				// accumulate.
				if (arg.StartsWith("/ADDLOCAL="))
				{
					this._bootstrapperApplication.Engine.Log(LogLevel.Standard, $"Add argument found: {arg}");
					addFeatures.AddRange(arg.Substring("/ADDLOCAL=".Length).Split(','));
				}

				if (arg.StartsWith("/REMOVE="))
				{
					this._bootstrapperApplication.Engine.Log(LogLevel.Standard, $"Remove argument found: {arg}");
					removeFeatures.AddRange(arg.Substring("/REMOVE=".Length).Split(','));
				}
			}
		}

		private void PreSelectFeatures(bool isAppInstalled, List<string> addFeatures, List<string> removeFeatures)
		{
			foreach (var feature in this.BundlePackages.SelectMany(p => p.Features))
			{
				var featureName = feature.Feature;
				var shouldInstall = addFeatures.Contains(featureName);
				var shouldRemove = removeFeatures.Contains(featureName);

				FeatureState location;
				// Precedence is explicit add, then explicit remove, then the current state on an
				// existing install, and otherwise Local. A feature named in both lists is
				// therefore installed.
				if (shouldInstall)
				{
					location = FeatureState.Local;
				}
				else if (shouldRemove)
				{
					location = FeatureState.Absent;
				}
				else if (isAppInstalled)
				{
					// Keeps the detected state, which is still Unknown if detection never reported
					// the feature.
					location = feature.State;
				}
				else
				{
					location = FeatureState.Local;
				}

				this._bootstrapperApplication.Engine.Log(
					LogLevel.Standard,
					$"Set requested state of feature ({feature.Feature}) to {location}");
				// Every manifest feature gets a value here, and SetFeaturePlannedState then uses
				// it in place of its own defaults.
				feature.RequestedState = location;
			}
		}

		private void PreSelectPackages(bool isAppInstalled, List<string> addPackages, List<string> removePackages)
		{
			foreach (var bundlePackage in this.BundlePackages)
			{
				var packageName = bundlePackage.Package;
				// ReSharper disable once AccessToModifiedClosure
				var shouldInstall = addPackages.Any(p => packageName.StartsWith(p));
				// ReSharper disable once AccessToModifiedClosure
				var shouldRemove = removePackages.Any(p => packageName.StartsWith(p));

				if (bundlePackage.DisplayName.Contains("TAPI Integration"))
				{
					// Remove wins over add, and without either InstallPackage decides. Example: on
					// an existing install where the package was not detected Present, the flag
					// becomes 0. On a fresh install it becomes 1.
					var installPackage = shouldRemove || (!shouldInstall && !this.InstallPackage(bundlePackage, isAppInstalled))
						? 0
						: 1;
					this._bootstrapperApplication.Engine.Log(
						LogLevel.Standard,
						$"Set requested state of package ({bundlePackage.Package}) to {installPackage}");
					this.InstallTapi = installPackage;
				}

				if (bundlePackage.DisplayName.Contains("CYTEREN App Fax Printer"))
				{
					var installPackage = shouldRemove || (!shouldInstall && !this.InstallPackage(bundlePackage, isAppInstalled))
						? 0
						: 1;
					this._bootstrapperApplication.Engine.Log(
						LogLevel.Standard,
						$"Set requested state of package ({bundlePackage.Package}) to {installPackage}");
					// Repeats the ARM64 rule that the setter already applies.
					this.InstallFaxPrinter = this.IsArm64 ? 0 : installPackage;
				}

				if (bundlePackage.DisplayName.Contains("CYTEREN App Outlook Add-In"))
				{
					var installPackage = shouldRemove || (!shouldInstall && !this.InstallPackage(bundlePackage, isAppInstalled))
						? 0
						: 1;
					this._bootstrapperApplication.Engine.Log(
						LogLevel.Standard,
						$"Set requested state of package ({bundlePackage.Package}) to {installPackage}");
					this.InstallOutlookAddIn = this.IsArm64 ? 0 : installPackage;
				}

				if (bundlePackage.DisplayName.Contains("CYTEREN Updater"))
				{
					// Presence is taken from the registry, not from Burn's package detection.
					var updaterInstalled = this.IsUpdaterInstalled();
					this._bootstrapperApplication.Engine.Log(
						LogLevel.Standard,
						$"Set present state of package ({bundlePackage.Package}) to {updaterInstalled}");
					this.IsUpdaterPresent = updaterInstalled;
					// The flag is 0 when removal is requested. It is also 0 on an existing install
					// without an explicit add when the updater is already there. Otherwise it is
					// 1, which includes every fresh install that is not removing it.
					this.InstallUpdater = shouldRemove || (!shouldInstall && isAppInstalled && updaterInstalled)
						? 0
						: 1;
					if (isAppInstalled)
					{
						// The package request is forced only on an existing install. A flag of 1
						// gives Present, a requested removal gives Absent, and otherwise None
						// keeps the package as it is. Fresh installs leave the choice to
						// SetPackagePlannedState's defaults.
						bundlePackage.RequestedInstallState = this.InstallUpdater == 1 ? RequestState.Present : shouldRemove ? RequestState.Absent : RequestState.None;
						this._bootstrapperApplication.Engine.Log(
							LogLevel.Standard,
							$"Requested state of updater package ({bundlePackage.Package}) set to {bundlePackage.RequestedInstallState}");
					}
				}

                if (bundlePackage.DisplayName.Contains("Ghostscript 10.05.1 for Windows (64 bit) AGPL Release"))
                {
                    // InstallFaxPrinter is read back from the engine, so it reflects the fax
                    // printer choice only if that package was handled earlier in this loop.
                    // Otherwise it is the variable's prior value, 1 when undefined, or 0 on ARM64.
                    var wantsFaxPrinter = this.InstallFaxPrinter == 1;
                    var shouldInstallGhostScript = wantsFaxPrinter && !this.IsRequiredGhostScriptInstalled;
                    if (isAppInstalled)
                    {
                        // Wanted and missing gives Present, wanted and already installed gives
                        // None, and not wanted gives Absent. A fresh install sets no request.
                        bundlePackage.RequestedInstallState = shouldInstallGhostScript ? RequestState.Present : wantsFaxPrinter ? RequestState.None : RequestState.Absent;
                        this._bootstrapperApplication.Engine.Log(
                            LogLevel.Standard,
                            $"Requested state of Ghostscript package ({bundlePackage.Package}) set to {bundlePackage.RequestedInstallState} " +
                            $"(InstallFaxPrinter={this.InstallFaxPrinter}, IsRequiredGhostScriptInstalled={this.IsRequiredGhostScriptInstalled})");
                    }
                }

                if (bundlePackage.DisplayName.Contains("eDocPrintPro v5.8.5 free"))
                {
                    const string requiredVersion = "5.8.5";
                    var wantsFaxPrinter = this.InstallFaxPrinter == 1;
                    var detectedVersion = this.DocPrintProVersion;
                    // Example: a detected "5.8.10" parses and compares above "5.8.5", so the
                    // package gets None when the fax printer is wanted. An empty or unparseable
                    // value counts as too old and gives Present.
                    var hasSufficientVersion = IsDocPrintProSufficient(detectedVersion, requiredVersion);
                    var shouldInstallDocPrintPro = wantsFaxPrinter && !hasSufficientVersion;
                    if (isAppInstalled)
                    {
                        bundlePackage.RequestedInstallState = shouldInstallDocPrintPro ? RequestState.Present : wantsFaxPrinter ? RequestState.None : RequestState.Absent;
                        this._bootstrapperApplication.Engine.Log(
                            LogLevel.Standard,
                            $"Requested state of eDocPrintPro package ({bundlePackage.Package}) set to {bundlePackage.RequestedInstallState} " +
                            $"(InstallFaxPrinter={this.InstallFaxPrinter}, DocPrintProVersion='{detectedVersion}', Required='{requiredVersion}')");
                    }
                }
			}
		}

        /// <summary>
        /// Compares as System.Version rather than as strings, so "5.10" ranks above "5.9". If the
        /// required version cannot be parsed, any parseable detected version is accepted.
        /// </summary>
        private static bool IsDocPrintProSufficient(string detectedVersion, string requiredVersion)
        {
            if (string.IsNullOrWhiteSpace(detectedVersion))
            {
                return false;
            }

            if (!Version.TryParse(detectedVersion, out var found))
            {
                return false;
            }

            if (!Version.TryParse(requiredVersion, out var required))
            {
                return true;
            }

            return found >= required;
        }

		private bool InstallPackage(BundlePackage bundlePackage, bool isInstalled)
		{
			// On a fresh install every optional package is selected. On an existing install only
			// those detected Present stay selected.
			if (!isInstalled)
			{
				return true;
			}
			return bundlePackage.State == PackageState.Present;
		}

		private bool IsUpdaterInstalled()
		{
			// Reads only the 64-bit view of the machine-wide uninstall list. It returns true at
			// the first entry whose DisplayName starts with the updater's name.
			using (var localKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
			{
				using (var key = localKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
				{
					if (key == null)
					{
						return false;
					}

					var subKeyNames = key.GetSubKeyNames();
					foreach (var subKeyName in subKeyNames)
					{
						// Subkeys that cannot be opened are skipped rather than ending the scan.
						using (var subKey = key.OpenSubKey(subKeyName))
						{
							if (subKey == null)
							{
								continue;
							}

							var displayName = subKey.GetValue("DisplayName") as string;
							if (!string.IsNullOrEmpty(displayName) && displayName.StartsWith("CYTEREN Updater"))
							{
								return true;
							}
						}
					}

					return false;
				}
			}
		}

		public event EventHandler<PlanBeginEventArgs> PlanBegin;

		public void OnPlanBegin(PlanBeginEventArgs e)
		{
			this.SetInstallationStateOnPlanBegin();
			this.PlanBegin?.Invoke(this, e);
		}

		private void SetInstallationStateOnPlanBegin()
		{
			this.InstallationState = InstallationState.Planning;
		}

		public event EventHandler<PlanMsiFeatureEventArgs> PlanMsiFeature;

		public void OnPlanMsiFeature(PlanMsiFeatureEventArgs e)
		{
			this.SetFeaturePlannedState(e);
			this.PlanMsiFeature?.Invoke(this, e);
		}

		private void SetFeaturePlannedState(PlanMsiFeatureEventArgs e)
		{
			var package = this.BundlePackages.FirstOrDefault(p => p.Package == e.PackageId);
			var feature = package?.Features.FirstOrDefault(f => f.Feature == e.FeatureId);
			if (feature == null)
			{
				return;
			}

			// A preselected state wins over every default below, including the uninstall default.
			if (feature.RequestedState.HasValue)
			{
				e.State = feature.RequestedState.Value;
				return;
			}

			if (this.PlannedAction == LaunchAction.Uninstall)
			{
				e.State = FeatureState.Absent;
				return;
			}

			// Example: with InstallLevel 1, a Level 1 feature becomes Local and a Level 0 feature
			// never does. A Level 3 feature keeps the engine's state unless it was detected Local.
			if (feature.State == FeatureState.Local || (feature.Level > 0 && feature.Level <= this.InstallLevel))
			{
				e.State = FeatureState.Local;
			}
		}

		public event EventHandler<PlanPackageBeginEventArgs> PlanPackageBegin;

		public void OnPlanPackageBegin(PlanPackageBeginEventArgs e)
		{
			this.SetPackagePlannedState(e);
			this.PlanPackageBegin?.Invoke(this, e);
		}

		private void SetPackagePlannedState(PlanPackageBeginEventArgs e)
		{
			var package = this.BundlePackages.FirstOrDefault(p => p.Package == e.PackageId);
			if (package == null)
			{
				return;
			}

			// A forced request from preselection wins over the action-based defaults. Packages
			// that are not present keep the engine's choice.
			// A package kept as it is (None) is still removed when the bundle is uninstalled.
			if (package.RequestedInstallState.HasValue && !(package.RequestedInstallState == RequestState.None && this.PlannedAction == LaunchAction.Uninstall))
			{
				e.State = package.RequestedInstallState.Value;
				return;
			}

			if (package.State == PackageState.Present)
			{
				// A Present package without a forced request follows the action: it is removed on
				// uninstall, repaired on repair, and kept present for anything else.
				switch (this.PlannedAction)
				{
					case LaunchAction.Uninstall:
						e.State = RequestState.Absent;
						break;
					case LaunchAction.Repair:
						e.State = RequestState.Repair;
						break;
					default:
						e.State = RequestState.Present;
						break;
				}
			}
		}

		public event EventHandler<PlanCompleteEventArgs> PlanComplete;

		public void OnPlanComplete(PlanCompleteEventArgs e)
		{
			this.SetInstallationStateOnPlanComplete(e.Status);
			this.PlanComplete?.Invoke(this, e);
		}

		private void SetInstallationStateOnPlanComplete(int status)
		{
			// A successful plan goes straight into Apply, so nothing pauses between planning and
			// applying.
			if (BootstrapperUtils.ActionSucceeded(status))
			{
				this.InstallationState = InstallationState.Applying;
				this.Apply();
			}
			else
			{
				// On success Result is left unchanged, and OnApplyComplete sets it later.
				this.Result = status;
				this.InstallationState = InstallationState.Failed;
			}
		}

		public void PlanAction(LaunchAction launchAction)
		{
			// The Plan callbacks read PlannedAction, so it is stored before planning starts.
			this.PlannedAction = launchAction;
			this._bootstrapperApplication.Engine.Plan(launchAction);
		}

		public void Apply()
		{
			// Passes no parent window handle to the engine.
			this._bootstrapperApplication.Engine.Apply(IntPtr.Zero);
		}

		public event EventHandler<ApplyCompleteEventArgs> ApplyComplete;

		public void OnApplyComplete(ApplyCompleteEventArgs e)
		{
			this.SetInstallationStateOnApplyComplete(e.Status);
			this.ApplyComplete?.Invoke(this, e);
		}

		private void SetInstallationStateOnApplyComplete(int status)
		{
			this.Result = status;
			// Success and failure both record the status code.
			this.InstallationState = BootstrapperUtils.ActionSucceeded(status) ? InstallationState.Applied : InstallationState.Failed;
		}

		public event EventHandler<ExecutePackageBeginEventArgs> ExecutePackageBegin;

		public void OnExecutePackageBegin(ExecutePackageBeginEventArgs e)
		{
			this.ExecutePackageBegin?.Invoke(this, e);
		}

		public event EventHandler<ProgressEventArgs> Progress;

		public void OnProgress(ProgressEventArgs e)
		{
			this.Progress?.Invoke(this, e);
		}

		public event EventHandler<ErrorEventArgs> Error;

		public void OnError(ErrorEventArgs e)
		{
			// Keeps only the most recent error text, so a later error replaces it.
			this.SetErrorMessage(e.ErrorMessage);
			this.Error?.Invoke(this, e);
		}

		private void SetErrorMessage(string errorMessage)
		{
			this.ErrorMessage = errorMessage;
		}

		private void SetBundlePackages(XElement bundleManifestData)
		{
			// Materialised to a list so the prerequisite ids are not read from the XML again for
			// each package.
			var mbaPrereqs = (from x in bundleManifestData.Descendants(
					XName.Get("WixMbaPrereqInformation", ManifestNamespace))
				select new MBAPrereqPackage(x)).ToList();

			var packages = from x in bundleManifestData.Descendants(XName.Get("WixPackageProperties", ManifestNamespace))
				select new BundlePackage(x);

			// Packages listed in WixMbaPrereqInformation are dropped. Engine callbacks for them
			// then find no BundlePackage and are ignored.
			var only_real_packages = from package in packages
				where mbaPrereqs.All(preReq => preReq.PackageId != package.Package)
				select package;

			this.BundlePackages = new List<BundlePackage>();
			this.BundlePackages.AddRange(only_real_packages);
		}

		private void AssociateFeatures(XElement bundleManifestData)
		{
			var features = from x in bundleManifestData.Descendants(XName.Get("WixPackageFeatureInfo", ManifestNamespace))
				select new PackageFeature(x);

			foreach (var feature in features)
			{
				// First throws when a feature's package is not in BundlePackages, including a
				// feature of a filtered-out prerequisite, so construction fails on such a
				// manifest.
				var parentPackage = this.BundlePackages.First(package => package.Package == feature.PackageId);
				parentPackage.Features.Add(feature);
				feature.Package = parentPackage;
			}

			foreach (var bundlePackage in this.BundlePackages)
			{
				foreach (var featureNode in bundlePackage.Features)
				{
					// A feature without a ParentId becomes the package's root. If several have
					// none, the last one is kept.
					if (string.IsNullOrWhiteSpace(featureNode.ParentId))
					{
						bundlePackage.RootFeature = featureNode;
					}
					else
					{
						// The parent must be a feature of the same package, or First throws.
						// Features may appear in any order, because all of them were attached to
						// their packages before this loop.
						var parentFeature = bundlePackage.Features.First(p => p.Feature == featureNode.ParentId);
						parentFeature.Features.Add(featureNode);
						featureNode.Parent = parentFeature;
					}
				}
			}
		}
	}
}
