/*
 * Wizard page for the database connection. Its view model is built from the wizard and supplies
 * the page configuration. The password box is copied into the view model's Password on each
 * change, because WPF's PasswordBox.Password cannot be data-bound.
 */
using Console.ViewModels.Setup;
using NorteNix.WizardControl;
using System.Windows;
using System.Windows.Controls;

namespace Console.Pages.Setup;

/// <summary>
/// Interaction logic for ConnectionConfigurationPage.xaml
/// </summary>
public partial class ConnectionConfigurationPage : UserControl, IWizardPage
{
    public ConnectionConfigurationViewModel ViewModel { get; }

    public WizardPageConfiguration PageConfig => ViewModel.PageConfig;

    public ConnectionConfigurationPage(IWizardControl wizard)
    {
        InitializeComponent();
        ViewModel = new ConnectionConfigurationViewModel(wizard);
        DataContext = ViewModel;
    }

    private void OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        ViewModel.Password = ((PasswordBox)sender).Password;
    }
}
