// Stand-in for MahApps.Metro, which the package registry here does not serve: a plain WPF
// Window with the dialog options the app sets.
using System.Windows;
using MahApps.Metro.Controls.Dialogs;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public MetroDialogSettings MetroDialogOptions { get; set; } = new MetroDialogSettings();
    }
}
