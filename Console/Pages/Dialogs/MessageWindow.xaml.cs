/*
 * Shows a caption and message in a small window. It works either as a notice with only OK, or as a
 * Yes/Cancel confirmation, and reports the choice through DialogResult.
 */
using MahApps.Metro.Controls;
using System.Windows;

namespace Console.Pages.Dialogs
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : MetroWindow
    {
        public MessageWindow(string caption, string message, bool isConfirmation = false)
        {
            InitializeComponent();
            Title = caption;
            txtLabel.Text = message;

            // A notice hides Cancel, and Collapsed also frees its layout space. A confirmation
            // keeps Cancel and relabels OK as "Yes".
            if (!isConfirmation)
            {
                btnCancel.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnOk.Content = "Yes";
            }
        }

        private void OnClickOk(object sender, RoutedEventArgs e)
        {
            // When the window is shown with ShowDialog, setting DialogResult closes it and becomes
            // ShowDialog's return value.
            DialogResult = true;
        }

        private void OnClickCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
