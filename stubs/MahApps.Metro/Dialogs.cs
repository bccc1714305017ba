// Stand-in for MahApps.Metro, which the package registry here does not serve: its message
// dialog is shown as a WPF message box owned by the window.
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MetroDialogColorScheme
    {
        Theme,
        Accented
    }

    public class MetroDialogSettings
    {
        public MetroDialogColorScheme ColorScheme { get; set; }
    }

    public static class DialogManager
    {
        public static Task<MessageBoxResult> ShowMessageAsync(this MetroWindow window, string title, string message)
        {
            return Task.FromResult(MessageBox.Show(window, message, title));
        }
    }
}
