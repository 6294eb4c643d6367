using System.Windows.Controls;

namespace DorsaRen
{
    /// <summary>
    /// Interaction logic for SplashScreenControl.xaml
    /// </summary>
    public partial class SplashScreenControl : UserControl
    {
        /// <summary>
        /// Its TextBlock shows ProgressMessage from whatever DataContext the splash manager
        /// assigns.
        /// </summary>
        public SplashScreenControl() => InitializeComponent();
    }
}
