/*
 * Drives the main window: it builds three mode view models around one shared spectrum analyzer and
 * keeps exactly one of them marked as selected. It also exposes lazily created commands for
 * closing, exiting, checking for updates, showing the About window and opening the documentation.
 * Closing saves each mode's settings and then disposes the device through the selected mode;
 * exiting does the same before killing the process.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SpectrumAnalysis.Devices;
using SpectrumAnalysis.UI.Modes.ViewModels;
using SpectrumAnalysis.UI.Utils;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ModernWpf.Controls;

namespace DorsaRen
{
    public class MainViewModel : INotifyPropertyChanged
    {
        private ICommand _aboutWindowCommand;
        private ICommand _checkForUpdatesCommand;
        private ICommand _closingCommand;
        private ICommand _exitApplicationCommand;
        private ICommand _openOnlineDocumentationCommand;
        private ModeViewModel _selectedModeViewModel;

        public MainViewModel(SpectrumAnalyzer spectrumAnalyzer)
        {
            // Every mode receives the same analyzer instance, so all modes share one device
            // connection.
            ModeViewModels
                = new ObservableCollection<ModeViewModel>
                {
                    new SpectrumAnalysisViewModel(spectrumAnalyzer),
                    new MonitoredFrequenciesViewModel(spectrumAnalyzer),
                    new MonitoredBandsViewModel(spectrumAnalyzer)
                };
            // ModeViewModels must be assigned before this line, because the setter iterates it.
            SelectedModeViewModel = ModeViewModels[0];
        }

        public ModeViewModel SelectedModeViewModel
        {
            get => _selectedModeViewModel;
            // Clears IsSelected on every other non-null mode, then sets it on the new one. The
            // value must not be null, since IsSelected is set on it after the loop.
            set
            {
                _selectedModeViewModel = value;
                foreach (var modeViewModel in ModeViewModels)
                {
                    if (modeViewModel != null && modeViewModel != _selectedModeViewModel)
                    {
                        modeViewModel.IsSelected = false;
                    }
                }
                _selectedModeViewModel.IsSelected = true;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<ModeViewModel> ModeViewModels { get; }

        public ICommand ClosingCommand
        {
            get
            {
                // Each command is created on first access and cached, so later gets return the
                // same instance.
                return _closingCommand ?? (_closingCommand = new RelayCommand(
                    param => ViewModelClosing()));
            }
        }

        public ICommand CheckForUpdatesCommand
        {
            get
            {
                return _checkForUpdatesCommand ?? (_checkForUpdatesCommand = new RelayCommand(
                    param => CheckForUpdates()));
            }
        }

        public ICommand AboutWindowCommand
        {
            get
            {
                return _aboutWindowCommand ?? (_aboutWindowCommand = new RelayCommand(
                    param => ShowAboutWindow()));
            }
        }

        public ICommand OpenOnlineDocumentationCommand
        {
            get
            {
                return _openOnlineDocumentationCommand ?? (_openOnlineDocumentationCommand = new RelayCommand(
                    param => OpenOnlineDocumentation()));
            }
        }

        public ICommand ExitApplicationCommand
        {
            get
            {
                return _exitApplicationCommand ?? (_exitApplicationCommand = new RelayCommand(
                    param => ExitApplication()));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static void ShowAboutWindow()
        {
            var aboutWindow = new AboutWindow();
            aboutWindow.ShowDialog();
        }

        private static async void CheckForUpdates()
        {
            var checkForUpdatesDialog = new CheckForUpdatesDialog();
            // Only the primary button starts the download; any other result does nothing.
            var contentDialogResult = await checkForUpdatesDialog.ShowAsync().ConfigureAwait(true);
            if (contentDialogResult == ContentDialogResult.Primary)
            {
                Process.Start("https://downloads.example/DorsaRen_Setup.exe");
            }
        }

        private static void OpenOnlineDocumentation()
        {
            Process.Start("http://docs.example/user-guide/");
        }

        /// <summary>
        /// Saves the settings of each mode before disposing the device, so saving still sees a live
        /// analyzer. The device is reached through the selected mode.
        /// </summary>
        private void ViewModelClosing()
        {
            foreach (var modeViewModel in ModeViewModels)
            {
                modeViewModel.SaveSettings();
            }
            SelectedModeViewModel.SpectrumAnalyzer.Dispose();
        }

        private void ExitApplication()
        {
            ViewModelClosing();
            // Kill skips normal shutdown, which is why ViewModelClosing is called explicitly
            // first.
            Process.GetCurrentProcess().Kill();
        }
    }
}
