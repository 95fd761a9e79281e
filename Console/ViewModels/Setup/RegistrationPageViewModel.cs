/*
 * View model with no state, commands or logic beyond its base ViewModel.
 */
using System.Mvvm;

namespace Console.ViewModels.Setup
{
    public class RegistrationPageViewModel : ViewModel
    {
        public RegistrationPageViewModel() { }
    }
}
