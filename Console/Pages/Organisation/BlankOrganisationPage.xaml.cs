using System.Windows.Controls;

namespace Console.Pages.Organisation;

/// <summary>
/// Shown while no organisation is selected.
/// </summary>
public partial class BlankOrganisationPage : UserControl
{
    public BlankOrganisationPage()
    {
        InitializeComponent();
    }
}
