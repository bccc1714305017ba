using System;
using System.Windows;

namespace Outbound_Link_Checker
{
    /// <summary>
    /// Writes lines to the activity log of the main window from any thread.
    /// </summary>
    public static class Logger
    {
        public static void AddToActivityLog(string message)
        {
            // BeginInvoke queues the line behind whatever the UI thread is doing, so "Starting...."
            // logged before button_Click clears the log still shows after the clear.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                mainWindow.activityLog.AppendText(message + Environment.NewLine);
                mainWindow.activityLog.ScrollToEnd();
            }));
        }
    }
}
