using System.Reflection;
using System.Windows;

namespace DorsaRen
{
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Shows the product name and version of this assembly.
        /// </summary>
        public AboutWindow()
        {
            InitializeComponent();
            var assembly = Assembly.GetExecutingAssembly();
            ProductText.Text = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            VersionText.Text = "Version " + assembly.GetName().Version;
        }
    }
}
