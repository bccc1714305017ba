using MahApps.Metro.Controls;
using System;
using System.Windows;

namespace Outbound_Link_Checker
{
    /// <summary>
    /// Interaction logic for IntroWindow.xaml
    /// </summary>
    public partial class IntroWindow : MetroWindow
    {
        public IntroWindow()
        {
            InitializeComponent();
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// However the intro is closed, the hidden main window is shown and the internet check
        /// waiting on LoadedMainWindow goes ahead.
        /// </summary>
        private void IntroWindow_Closed(object sender, EventArgs e)
        {
            MainWindow.LoadedMainWindow = true;
            Application.Current.MainWindow.Show();
        }
    }
}
