using System.Windows;

namespace DorsaRen
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Closing the window runs the view model's ClosingCommand, which saves the modes' settings.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Closing += (sender, args) => ((MainViewModel)DataContext).ClosingCommand.Execute(null);
        }
    }
}
