/*
 * Backs a setup wizard page that collects the admin username, email and password and stores them
 * through the settings repository. Every input setter reruns ValidateForm, which clears both
 * messages and recomputes two flags, _credentialsSet and _emailSet. SetCommand's can-execute check
 * reads those flags together with a non-blank username. Validation also toggles the wizard's Set
 * and Back buttons. A successful save re-enables Back, disables Set and clears both flags, so the
 * command stays unavailable until a field is edited again.
 */
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Local;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using NorteNix.WizardControl;
using NorteNix.WizardControl.Core;
using System;
using System.Mvvm;
using System.Net.Mime;
using System.Windows;
using System.Windows.Input;

namespace Console.ViewModels.Setup
{
    public class AdminPasswordConfigurationViewModel : ViewModel
    {
        private string _adminPassword, _adminPasswordConfirm, _username, _passwordMessage, _emailMessage;
        private WizardPageConfiguration _pageConfig;
        private IWizardControl _wizardControl;
        /// <summary>
        /// True only after the last ValidateCredentials pass found a matching password of at least
        /// 8 characters; read by SetCommand.
        /// </summary>
        private bool _credentialsSet;
        private SetupOptions _options;
        private string _adminAddress, _adminAddressConfirm;
        /// <summary>
        /// True only after the last ValidateEmails pass found a non-empty address with an identical
        /// confirmation.
        /// </summary>
        private bool _emailSet;

        public WizardPageConfiguration PageConfig
        {
            get
            {
                // Created once on first read and reused; its shown-page handler enables the Set
                // button each time the page appears.
                if (_pageConfig == null)
                {
                    _pageConfig = new WizardPageConfiguration()
                    {
                        Title = "Admin User Details",
                        OnPageShownHandler = (IWizardControl wizard) =>
                            wizard.UpdateButtonVisibility(WizardButtonVisibility.Enable, WizardButtons.Set)
                    };
                }

                return _pageConfig;
            }
        }

        public string Username
        {
            get => _username;
            set
            {
                _username = value;

                NotifyPropertyChanged(nameof(Username));

                ValidateForm();
            }
        }

        public string AdminEmailAddress
        {
            get => _adminAddress;
            set
            {
                _adminAddress = value;
                NotifyPropertyChanged(nameof(AdminEmailAddress));

                ValidateForm();
            }
        }

        public string AdminEmailAddressConfirm
        {
            get => _adminAddressConfirm;
            set
            {
                _adminAddressConfirm = value;
                NotifyPropertyChanged(nameof(AdminEmailAddressConfirm));
                ValidateForm();
            }
        }

        public string AdminPassword
        {
            get => _adminPassword;
            set
            {
                _adminPassword = value;
                NotifyPropertyChanged(nameof(AdminPassword));
                ValidateForm();
            }
        }

        public string AdminPasswordConfirm
        {
            get => _adminPasswordConfirm;
            set
            {
                _adminPasswordConfirm = value;
                NotifyPropertyChanged(nameof(AdminPasswordConfirm));
                ValidateForm();
            }
        }
        public string PasswordMessage
        {
            get => _passwordMessage;
            set
            {
                _passwordMessage = value;

                NotifyPropertiesChanged(nameof(PasswordMessage), nameof(ShowPasswordMessage));
            }
        }
        public bool ShowPasswordMessage => !string.IsNullOrWhiteSpace(PasswordMessage);

        public string EmailMessage
        {
            get => _emailMessage;
            set
            {
                _emailMessage = value;

                NotifyPropertiesChanged(nameof(EmailMessage), nameof(ShowEmailMessage));
            }
        }
        public bool ShowEmailMessage => !string.IsNullOrWhiteSpace(EmailMessage);

        public bool ShowInvalidPassword => false;

        public ICommand SetCommand
        {
            get
            {
                // Builds a new DelegateCommand on every read. The save runs with IsBusy set; on
                // any exception it clears IsBusy and passes the exception to NotifyErrorOccurred
                // instead of rethrowing.
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        IsBusy = true;

                        // The repository is fetched from ServiceHost for each save and disposed as
                        // soon as the credentials are written.
                        using (ISettingsRepository settingsRepo = ServiceHost.GetRequiredService<ISettingsRepository>())
                        {
                            await settingsRepo.SetAdminCredentialsAsync(Username, AdminEmailAddress, AdminPassword);
                        }

                        _wizardControl.UpdateButtonVisibility(WizardButtonVisibility.Enable, WizardButtons.Back);
                        _wizardControl.UpdateButtonVisibility(WizardButtonVisibility.Disable, WizardButtons.Set);

                        // Clearing both flags makes the can-execute check false, so the same
                        // values cannot be saved again until an edit reruns validation.
                        _credentialsSet = false;
                        _emailSet = false;
                        IsBusy = false;
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        NotifyErrorOccurred(ex);
                    }
                },
                (obj) =>
                {
                    // Requires a non-blank username plus both validation flags, so a blank
                    // username fails even when the password and email checks pass.
                    if (!string.IsNullOrWhiteSpace(Username))
                        return _credentialsSet && _emailSet;

                    return false;
                });
            }
        }
        public AdminPasswordConfigurationViewModel(IWizardControl wizard, SetupOptions options)
        {
            _wizardControl = wizard;
            _options = options;
        }

        /// <summary>
        /// Both validators run on every call, whatever the first one returns, so both messages
        /// match the current field values.
        /// </summary>
        private void ValidateForm()
        {
            PasswordMessage = string.Empty;
            EmailMessage = string.Empty;

            ValidateCredentials();
            ValidateEmails();
        }

        /// <summary>
        /// Resets the flag and enables Set, and disables Back when the connection page is in use.
        /// It then checks in order. An empty password stays unset with no message. Otherwise the
        /// first failing rule sets the message: a blank confirm, a mismatch (ordinal,
        /// case-sensitive), or a length under 8. For example, "abc1234" typed twice passes the
        /// match check but fails on length at 7 characters.
        /// </summary>
        private bool ValidateCredentials()
        {
            _credentialsSet = false;
            _wizardControl.UpdateButtonVisibility(WizardButtonVisibility.Enable, WizardButtons.Set);

            if (!_options.HideConnectionSettings)
                _wizardControl.UpdateButtonVisibility(WizardButtonVisibility.Disable, WizardButtons.Back);

            PasswordMessage = string.Empty;

            if (string.IsNullOrWhiteSpace(AdminPassword))
            {
                return _credentialsSet;
            }
            else if (string.IsNullOrWhiteSpace(AdminPasswordConfirm))
                PasswordMessage = "Password confirm field cannot be blank";
            else if (!AdminPassword.Equals(AdminPasswordConfirm))
                PasswordMessage = "The passwords do not match";
            else if (AdminPassword.Length < 8)
                PasswordMessage = "Password should be at least 8 characters";

            if (string.IsNullOrWhiteSpace(PasswordMessage))
                _credentialsSet = true;

            return _credentialsSet;
        }

        private bool ValidateEmails()
        {
            _emailSet = false;
            EmailMessage = string.Empty;

            if (string.IsNullOrEmpty(AdminEmailAddress))
                return _emailSet;
            else if (string.IsNullOrWhiteSpace(AdminEmailAddressConfirm))
                EmailMessage = "Email address confirm field cannot be blank";
            else if (!AdminEmailAddress.Equals(AdminEmailAddressConfirm))
                EmailMessage = "The admin emails addresses do not match";

            if (string.IsNullOrWhiteSpace(EmailMessage))
                _emailSet = true;

            return _emailSet;
        }
    }
}
