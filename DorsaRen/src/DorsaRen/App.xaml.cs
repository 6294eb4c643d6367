/*
 * Starts the application by allowing only one running instance, showing a splash screen and
 * probing for spectrum analyzers on a background thread. It then opens the main window bound to
 * the first device that connects, or to a demo device if none does. When the main window has
 * loaded, the splash closes and either a demo-mode confirmation or a license check runs. A
 * declined prompt or a failed check kills the process. The splash view model is shared through
 * RadSplashScreenManager, so the probe loop can update its progress text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using LicenseManager.UI;
using ModernWpf.Controls;
using DrameDor;
using SciChart.Charting.Visuals;
using SpectrumAnalysis.Devices;
using SpectrumAnalysis.Devices.Demo;
using SpectrumAnalysis.Devices.HackRF;
using SpectrumAnalysis.Devices.PlutoSdr;
using SpectrumAnalysis.Devices.RFExplorer;
using System.Reflection;
using System.Windows.Media;
using SpectrumAnalysis.Devices.RtlSdr;
using SpectrumAnalysis.Devices.SignalHound;
using System.Net;
using Telerik.Windows.Controls;
using SpectrumAnalysis.Devices.SignalHound.SA;
using SpectrumAnalysis.Devices.SignalHound.BB;

namespace DorsaRen
{
    public partial class App : Application
    {
        public App()
        {
            // Runs in the constructor, which comes before OnStartup, so the chart key is in place
            // before any window or chart surface is created.
            SciChartSurface.SetRuntimeLicenseKey("<SCICHART_RUNTIME_LICENSE_KEY>");
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Counts every process whose name matches the entry assembly's file name, including
            // this one. A count above one means another instance is running, so this one ends
            // before any UI is shown.
            if (Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly()?.Location)).Length > 1)
            {
                Process.GetCurrentProcess().Kill();
            }

            SetTelerikTheme();
            // The data context must be assigned before Show, because
            // FirstAvailableSpectrumAnalyzer later reads it back and casts it to
            // SplashScreenViewModel.
            RadSplashScreenManager.SplashScreenDataContext = new SplashScreenViewModel();
            RadSplashScreenManager.Show<SplashScreenControl>();

            // Probing runs on a thread-pool thread so the splash screen stays responsive.
            // ConfigureAwait(true) resumes on the UI thread, which ShowMainWindow needs in order
            // to create WPF windows.
            var spectrumAnalyzer = await Task.Run(FirstAvailableSpectrumAnalyzer).ConfigureAwait(true);
            ShowMainWindow(spectrumAnalyzer);
        }

        private static void SetTelerikTheme()
        {
            Telerik.Windows.Controls.FluentPalette.LoadPreset(Telerik.Windows.Controls.FluentPalette.ColorVariation.Light);
            FluentPalette.Palette.MouseOverColor = Color.FromRgb(40, 40, 40);
            FluentPalette.Palette.MainColor = Colors.Transparent;
            FluentPalette.Palette.AccentColor = Colors.DodgerBlue;
        }

        /// <summary>
        /// Walks the candidates in the order SpectrumAnalyzers yields them and returns the first
        /// whose TryConnect succeeds. Because the sequence is lazy, each device is constructed only
        /// when its turn comes. For example, if only an RTL-SDR is attached, the RF Explorer and
        /// Pluto objects are created, fail and are disposed, the RTL-SDR is returned, and the later
        /// devices are never constructed.
        /// </summary>
        private static SpectrumAnalyzer FirstAvailableSpectrumAnalyzer()
        {
            foreach (SpectrumAnalyzer spectrumAnalyzer in SpectrumAnalyzers())
            {
                ((SplashScreenViewModel)RadSplashScreenManager.SplashScreenDataContext).ProgressMessage = $"Searching for {spectrumAnalyzer.GeneralName}...";
                if (spectrumAnalyzer.TryConnect())
                {
                    ((SplashScreenViewModel)RadSplashScreenManager.SplashScreenDataContext).ProgressMessage = $"Found {spectrumAnalyzer.FriendlyModelName}. Starting DorsaRen...";
                    return spectrumAnalyzer;
                }
                else
                {
                    // A failed candidate is disposed at once, so only the returned device stays
                    // alive.
                    spectrumAnalyzer.Dispose();
                }
            }
            ((SplashScreenViewModel)RadSplashScreenManager.SplashScreenDataContext).ProgressMessage = "Starting DorsaRen in demo mode...";
            var demoDevice = new DemoDevice();
            // The demo device's TryConnect result is ignored, so it is returned whether or not the
            // call succeeds.
            demoDevice.TryConnect();
            return demoDevice;
        }

        /// <summary>
        /// The yield order sets the probing priority: when several devices are attached, the
        /// earliest one listed wins.
        /// </summary>
        private static IEnumerable<SpectrumAnalyzer> SpectrumAnalyzers()
        {
            yield return new RfExplorerDevice();
            yield return new PlutoSdrDevice();
            yield return new RtlSdrDevice();
            yield return new HackRfDevice();
            yield return new SignalHoundSaDevice();
            yield return new SignalHoundBbDevice();
        }

        /// <summary>
        /// Decides whether the app may run in regular mode. When online and the license server is
        /// up, a deactivated local key fails, a missing key opens the activation prompt, and a
        /// present, active key passes. When offline or the server is down, any local key passes
        /// without a deactivation check; without one, the user is told which resource is missing
        /// and the result is false.
        /// </summary>
        private static async Task<bool> DoesValidLicenseKeyExist()
        {
            var productAssemblyName = "DorsaRen";

            var isInternetAvailable = CanConnectToInternet();
            // The server is only queried when the internet check succeeds, because &&
            // short-circuits.
            var isLicenseServerAvailable = isInternetAvailable && S3Utils.IsAmazonS3Available();
            var isExistsLocalLicenseKey = LicenseMgr.IsExistsPersistedLicenseKey(productAssemblyName, out _, out _);

            if (isInternetAvailable && isLicenseServerAvailable)
            {
                if (isExistsLocalLicenseKey && LicenseMgr.IsPersistedLicenseKeyDeactivated(productAssemblyName, out _))
                {
                    await AlertLicenseKeyDeactivated().ConfigureAwait(true);
                    return false;
                }
                else if (!isExistsLocalLicenseKey) // must prompt
                {
                    // Only LicenseActivationSuccess yields true; any other prompt result denies
                    // the license.
                    var licenseResult = await new LicensePromptDialog().ShowLicensePromptAsync().ConfigureAwait(true);
                    switch (licenseResult)
                    {
                        case LicenseResult.LicenseActivationSuccess:
                            await DisplayContentDialog("DorsaRen Registered").ConfigureAwait(true);
                            return true;
                        case LicenseResult.InvalidLicenseKey:
                            return false;
                        default:
                            return false;
                    }
                }
                else // valid license key exists locally
                {
                    return true;
                }
            }
            else // no internet or license server unavailable
            {
                // valid license key exists locally
                if (isExistsLocalLicenseKey)
                {
                    return true;
                }
                else
                {
                    if (!isInternetAvailable)
                    {
                        await AlertInternetUnavailable().ConfigureAwait(true);
                    }
                    else
                    {
                        await AlertLicenseServerUnavailable().ConfigureAwait(true);
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Makes a synchronous HTTP request and treats any successful response as connectivity. It
        /// runs on the UI thread here, because DoesValidLicenseKeyExist calls it before its first
        /// await. Only ArgumentNullException and WebException are mapped to false; any other
        /// exception propagates.
        /// </summary>
        private static bool CanConnectToInternet()
        {
            try
            {
                using (var webClient = new WebClient())
                {
                    using (webClient.OpenRead("http://google.com/generate_204"))
                    {
                        return true;
                    }
                }
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// Shows a single-button dialog; content defaults to an empty string, which leaves only the
        /// title visible.
        /// </summary>
        private static Task<ContentDialogResult> DisplayContentDialog(string title, string content = "")
        {
            var contentDialog = new ContentDialog
            {
                Title = title,
                Content = content,
                PrimaryButtonText = "OK"
            };
            return contentDialog.ShowAsync();
        }

        private static Task<ContentDialogResult> AlertLicenseKeyDeactivated()
        {
            return DisplayContentDialog("License Key Deactivated", "This machine's license for DorsaRen has been deactivated.");
        }

        private static Task<ContentDialogResult> AlertLicenseServerUnavailable()
        {
            return DisplayContentDialog("License Server Unavailable", "Amazon license server is not available. This could be due to your IP address being blocked by Amazon or the request's time is too skewed. To correct the problem connect your PC to a different network and accurately set your computer's time zone, date and time.");
        }

        private static Task<ContentDialogResult> AlertInternetUnavailable()
        {
            return DisplayContentDialog("No Internet Connection", "An Internet connection is needed to activate a license key and register DorsaRen.");
        }

        /// <summary>
        /// Binds the main window to a new MainViewModel for the chosen device and defers the mode
        /// decision to the window's Loaded event, so the splash stays up until the window is ready.
        /// </summary>
        private static void ShowMainWindow(SpectrumAnalyzer spectrumAnalyzer)
        {
            var mainWindow = new MainWindow { DataContext = new MainViewModel(spectrumAnalyzer) };

            // Demo mode asks for confirmation and skips the license check entirely. A real device
            // requires DoesValidLicenseKeyExist to return true.
            mainWindow.Loaded += async (sender, args) =>
            {
                RadSplashScreenManager.Close();
                if (spectrumAnalyzer is DemoDevice) // demo mode confirmation
                {
                    var contentDialog = new ContentDialog
                    {
                        Title = "Could not detect spectrum analyzer",
                        Content = "Run DorsaRen in demo mode?",
                        PrimaryButtonText = "Yes",
                        SecondaryButtonText = "No"
                    };
                    var result = await contentDialog.ShowAsync().ConfigureAwait(true);
                    // Any result other than the primary "Yes" button, including closing the
                    // dialog, ends the process.
                    if (result != ContentDialogResult.Primary)
                    {
                        Process.GetCurrentProcess().Kill();
                    }
                }
                else // regular mode confirmation
                {
                    var doesValidLicenseKeyExist = await DoesValidLicenseKeyExist().ConfigureAwait(true);
                    if (!doesValidLicenseKeyExist)
                    {
                        Process.GetCurrentProcess().Kill();
                    }
                }
            };

            mainWindow.Show();
        }
    }
}
