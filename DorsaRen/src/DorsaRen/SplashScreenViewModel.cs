/*
 * Holds the splash screen's progress text, which App updates while probing devices. It raises
 * PropertyChanged on every set, even when the value is unchanged, so bound views refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DorsaRen
{
    public class SplashScreenViewModel : INotifyPropertyChanged
    {
        private string _progressMessage;

        public string ProgressMessage
        {
            get => _progressMessage;
            set
            {
                _progressMessage = value;
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
