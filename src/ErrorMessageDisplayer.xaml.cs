/*
 * Shows a list of error strings in a modal window that closes from its button. The constructor
 * binds the list, tries to center over the caller's window and then blocks in ShowDialog, so
 * construction returns only after the user closes the dialog.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Collections.Generic;

namespace Outbound_Link_Checker
{
    /// <summary>
    /// Interaction logic for ErrorMessageDisplayer.xaml
    /// </summary>
    public partial class ErrorMessageDisplayer : MetroWindow
    {
        public ErrorMessageDisplayer(dynamic windowLoadedFrom, List<string> errors)
        {
            InitializeComponent();

            errorsListBox.ItemsSource = errors;
            errorsListBox.Items.Refresh();

            // Any failure while resolving or setting the owner is swallowed, and the dialog still
            // opens at its default position.
            try
            {
                Owner = Window.GetWindow(windowLoadedFrom);
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch { }

            ShowDialog();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
