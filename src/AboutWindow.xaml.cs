using MahApps.Metro.Controls;
using System.Windows;

namespace Outbound_Link_Checker
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : MetroWindow
    {
        public AboutWindow()
        {
            InitializeComponent();

            // The label shows the configured website address, the same host SubmitBug posts bug
            // reports to.
            WebsiteLabel.Content = Properties.Settings.Default.WebsiteAddress;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
