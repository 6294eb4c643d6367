using ModernWpf.Controls;

namespace DorsaRen
{
    /// <summary>
    /// ShowAsync returns Primary when the user chooses to download the installer.
    /// </summary>
    public partial class CheckForUpdatesDialog : ContentDialog
    {
        public CheckForUpdatesDialog() => InitializeComponent();
    }
}
