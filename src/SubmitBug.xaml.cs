using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Windows;

namespace Outbound_Link_Checker
{
    /// <summary>
    /// Interaction logic for SubmitBug.xaml
    /// </summary>
    public partial class SubmitBug : MetroWindow
    {
        /// <summary>
        /// Shows the form as a modal dialog from inside the constructor, like ErrorMessageDisplayer.
        /// </summary>
        public SubmitBug(Window windowLoadedFrom)
        {
            InitializeComponent();

            Owner = windowLoadedFrom;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // ShowDialog blocks, so the constructor returns only once the form is closed.
            ShowDialog();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    NameValueCollection bug = new NameValueCollection();
                    bug.Add("description", BugDescriptionTextBox.Text);
                    // UploadValues posts the description as a form-encoded body and throws on a
                    // network failure or an error status, which ends up in the catch.
                    client.UploadValues("http://" + Properties.Settings.Default.WebsiteAddress + "/submit-bug", bug);
                }
            }
            catch (Exception ex)
            {
                List<string> Errors = new List<string>();
                Errors.Add("The bug could not be submitted: " + ex.Message);
                ErrorMessageDisplayer EMD = new ErrorMessageDisplayer(this, Errors);
                // On failure the window stays open, so the text is kept and can be sent again.
                return;
            }

            Close();
        }
    }
}
