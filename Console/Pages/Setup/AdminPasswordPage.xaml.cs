/*
 * Wizard page for the administrator password. It builds its view model from the wizard and the
 * setup options and hands the view model's page configuration to the wizard. Both password boxes
 * are copied into the view model on each change, since PasswordBox.Password cannot be bound.
 */
using Console.ViewModels.Setup;
using NorteNix.WizardControl;
using System.Windows;
using System.Windows.Controls;
using Velribex.DevOps.Core.Models;

namespace Console.Pages.Setup;

/// <summary>
/// Interaction logic for AdminPasswordPage.xaml
/// </summary>
public partial class AdminPasswordPage : UserControl, IWizardPage
{
    public AdminPasswordConfigurationViewModel ViewModel { get; }

    public WizardPageConfiguration PageConfig => ViewModel.PageConfig;

    public AdminPasswordPage(IWizardControl wizard, SetupOptions options)
    {
        InitializeComponent();
        ViewModel = new AdminPasswordConfigurationViewModel(wizard, options);
        DataContext = ViewModel;
    }

    private void OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        ViewModel.AdminPassword = ((PasswordBox)sender).Password;
    }

    private void OnPasswordConfirmChanged(object sender, RoutedEventArgs e)
    {
        ViewModel.AdminPasswordConfirm = ((PasswordBox)sender).Password;
    }
}
