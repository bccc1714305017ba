using MahApps.Metro.Controls;
using System.Collections.Generic;
using System.Windows;

namespace Outbound_Link_Checker
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : MetroWindow
    {
        /// <summary>
        /// Shows the settings as a modal dialog from inside the constructor, like
        /// ErrorMessageDisplayer.
        /// </summary>
        public Settings(Window windowLoadedFrom)
        {
            InitializeComponent();

            OBLBadLevelTextBox.Text = Properties.Settings.Default.OBLBadLevel.ToString();
            ForeignIsBadCheckBox.IsChecked = Properties.Settings.Default.ForeignIsBad;
            AdultIsBadCheckBox.IsChecked = Properties.Settings.Default.AdultIsBad;

            // Owner is set before ShowDialog so CenterOwner can centre on it when the window first
            // appears.
            Owner = windowLoadedFrom;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // ShowDialog blocks until this window closes, so the constructor returns only after
            // the user is done.
            ShowDialog();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            int OBLBadLevel;

            // A level that is not a whole number opens the error dialog and keeps this window open
            // with nothing saved.
            if (!int.TryParse(OBLBadLevelTextBox.Text, out OBLBadLevel))
            {
                List<string> Errors = new List<string>();
                Errors.Add("The outbound link level must be a whole number");
                ErrorMessageDisplayer EMD = new ErrorMessageDisplayer(this, Errors);
                return;
            }

            Properties.Settings.Default.OBLBadLevel = OBLBadLevel;
            // IsChecked is a nullable bool; comparing with true turns an indeterminate state into
            // false.
            Properties.Settings.Default.ForeignIsBad = ForeignIsBadCheckBox.IsChecked == true;
            Properties.Settings.Default.AdultIsBad = AdultIsBadCheckBox.IsChecked == true;
            Properties.Settings.Default.Save();

            Close();
        }
    }
}
