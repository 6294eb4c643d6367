/*
 * Window whose label shows the progress text passed to UpdateProgressMessage.
 */
using System.Windows;

namespace DorsaRen
{
    public partial class SplashWindow : Window
    {
        public SplashWindow() => InitializeComponent();

        public void UpdateProgressMessage(string message) => ProgressLabel.Content = message;
    }
}
