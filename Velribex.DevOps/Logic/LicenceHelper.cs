/*
 * Validates, claims, registers and deregisters the product licence by combining an offline
 * activator check with calls to a remote licensing API, saving the results through the settings
 * repository. Each public method reads the stored settings afresh with FindAsync. The activator
 * checks a licence string against the stored licencee details plus the configured server, database
 * and two-part version. The claim and file-import flows obtain a licence and pass it to
 * ValidateAndUpdateLicenceAsync, which stores it only when valid. ValidateRegistrationAsync runs
 * the local check first and calls ValidateOnlineAsync only when that passes. ClaimLicenceAsync
 * reads the serial number from settings, so a serial must already be registered through
 * ClaimSerialNumberAsync.
 */
using Velribex.Common.Activation.BrineRel;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Local;
using Velribex.DevOps.Logic.Contracts;
using Velribex.DevOps.Logic.Models;
using Velribex.Licensing.Api.Client;
using Velribex.Licensing.Api.Core.Helpers;
using Velribex.Licensing.Api.Core.Requests;
using NorteNix.Portable.WebClient.Core.Exceptions;
using MimeKit;

namespace Velribex.DevOps.Logic
{
    /// <summary>
    /// Stateless apart from its three injected dependencies, so one instance can serve repeated
    /// calls; every stored value is reloaded per call rather than cached.
    /// </summary>
    internal class LicenceHelper : IDisposable, ILicenceHelper
    {
        private IDataContextFactory _dataContext;
        private IConfigurationHelper _configurationHelper;
        private ISettingsRepository _settingsRepository;

        public LicenceHelper(IDataContextFactory dataContext, IConfigurationHelper configurationHelper, ISettingsRepository settingsRepository)
        {
            _dataContext = dataContext;
            _configurationHelper = configurationHelper;
            _settingsRepository = settingsRepository;
        }

        /// <summary>
        /// Validates the licence against the registration details currently in settings and, only
        /// when the result is Valid, saves the licence with its expiry, trial or standard type and
        /// token. The returned edition goes through CalculateResult, so a valid licence whose
        /// edition maps to Invalid is reported as InvalidSerialNo. The licencee name comes from
        /// settings whatever the outcome.
        /// </summary>
        public async Task<(ValidationResult result, LicenceDetails values)> ValidateAndUpdateLicenceAsync(string licence, string licenceToken)
        {
            var rcActivator = new BrineRelActivator(licence);

            var settings = await _settingsRepository.FindAsync();

            // Server and database feed into validation, so a licence only validates for the same
            // server and database pair it was issued for.
            var configurationHelper = ServiceHost.GetRequiredService<IConfigurationHelper>();

            var resultValue = rcActivator.ValidateLicence(settings.SerialNo, settings.LicenceeName, settings.LicenceeEmailAddresss, settings.LicenceeCompany, RainyDayVariables.Version.ToString(2), configurationHelper.Settings.Server, configurationHelper.Settings.Database, settings.Edition, settings.IsSubscription);

            if (resultValue.result == ValidationResult.Valid)
            {
                var expiryDate = rcActivator.GetExpiryDate();

                var licenceType = rcActivator.CheckLicenceIsATrial() ? LicenceType.Trial : LicenceType.Standard;

                await _settingsRepository.UpdateLicenceAsync(licence, expiryDate, licenceType, licenceToken);
            }

            // The edition is read even when validation failed; CalculateResult then replaces it
            // with Invalid.
            var edition = rcActivator.GetEdition();
            var (result, resultEdition) = CalculateResult(resultValue.result, EditionHelper.ToLocalEdition(edition));

            return (result, new LicenceDetails
            {
                Edition = resultEdition,
                Licencee = settings.LicenceeName
            });
        }

        /// <summary>
        /// Claims the serial with the remote API, then stores the registration locally using the
        /// token, edition and subscription flag from the response.
        /// </summary>
        public async Task ClaimSerialNumberAsync(string name, string email, string serialNumber, string company, bool sendViaEmail)
        {
            using var licenceApiClient = new LicenceApiClient(false);

            var serialNoClaim = new SerialNoClaim
            {
                Name = name,
                EmailAddress = email,
                SerialNo = serialNumber,
                Company = company,
                DabaseName = _configurationHelper.Settings.Database,
                ServerName = _configurationHelper.Settings.Server,
                EmailLicence = sendViaEmail,
                ProductName = "RainyDay Backup",
                ProductVersion = RainyDayVariables.Version.ToString(2)
            };

            var claimResponse = await licenceApiClient.SerialNumbers.ClaimAsync(serialNoClaim);
            // The claim result is checked before any response field is used or anything is written
            // to settings.
            ErrorHelper.ValidateSerialNumberOperationResult(claimResponse.Result);

            var token = claimResponse.Token;
            var edition = claimResponse.Edition;
            var isSubscription = claimResponse.IsSubscription;

            // RegisterAsync also runs the offline key check; a serial the server accepted but the
            // local validator rejects leads to this exception with nothing stored.
            var isValidSerialNo = await RegisterAsync(serialNumber, name, email, company, edition, token, isSubscription);
            if (!isValidSerialNo)
            {
                throw new Exception("Invalid serial no");
            }

        }

        /// <summary>
        /// Only sends a free-serial request with FreeLicence set; the response is not read and no
        /// local settings change, so registration must still follow through a claim.
        /// </summary>
        public async Task ClaimFreeSerialNumberAsync(string name, string email, string serialNumber, string company)
        {
            using var licenceApiClient = new LicenceApiClient(false);

            var serialNoClaim = new SerialNoClaim
            {
                Name = name,
                EmailAddress = email,
                SerialNo = serialNumber,
                Company = company,
                DabaseName = _configurationHelper.Settings.Database,
                ServerName = _configurationHelper.Settings.Server,
                ProductName = "RainyDay Backup",
                ProductVersion = RainyDayVariables.Version.ToString(2),
                FreeLicence = true,
            };

            await licenceApiClient.SerialNumbers.RequestFreeSerialAsync(serialNoClaim);
        }

        /// <summary>
        /// Needs the serial and licencee details already saved in settings. The server returns the
        /// licence in encrypted form, keyed by the serial number, and it is decrypted before local
        /// validation.
        /// </summary>
        public async Task ClaimLicenceAsync()
        {
            var dbSettings = await _settingsRepository.FindAsync();

            using var licenceApiClient = new LicenceApiClient(false);

            var licenceClaim = new LicenceClaim
            {
                SerialNo = dbSettings.SerialNo,
                EmailAddress = dbSettings.LicenceeEmailAddresss,
                Name = dbSettings.LicenceeName,
                Company = dbSettings.LicenceeCompany,
                ServerName = _configurationHelper.Settings.Server,
                DabaseName = _configurationHelper.Settings.Database,
                ProductName = "RainyDay Backup",
                ProductVersion = RainyDayVariables.Version.ToString(2),
                Edition = dbSettings.Edition
            };

            var claimResponse = await licenceApiClient.Licences.ClaimAsync(licenceClaim);
            ErrorHelper.ValidateLicenceOperationResult(claimResponse.Result);

            var licence = LicenceStringHelper.DecryptLicence(claimResponse.Licence, dbSettings.SerialNo);

            var token = claimResponse.Token;

            // Saving happens inside this call and only on a Valid result, so the exception below
            // leaves stored settings unchanged.
            var licenceValidation = await ValidateAndUpdateLicenceAsync(licence, token);

            if (licenceValidation.result != ValidationResult.Valid)
            {
                throw new Exception("Licence details are invalid");
            }
        }

        /// <summary>
        /// The file contents are sent to the server unchanged and then decrypted locally with the
        /// serial number, so the file must hold the same serial-keyed form that ClaimLicenceAsync
        /// receives. The token comes from the server response, not the file.
        /// </summary>
        public async Task ValidateLicenceFileAsync(string licenceFilePath)
        {
            var dbSettings = await _settingsRepository.FindAsync();

            var licenceValue = await File.ReadAllTextAsync(licenceFilePath);

            var licenceValidation = new LicenceValidation
            {
                SerialNo = dbSettings.SerialNo,
                EmailAddress = dbSettings.LicenceeEmailAddresss,
                Name = dbSettings.LicenceeName,
                Company = dbSettings.LicenceeCompany,
                ServerName = _configurationHelper.Settings.Server,
                DabaseName = _configurationHelper.Settings.Database,
                ProductName = "RainyDay Backup",
                ProductVersion = RainyDayVariables.Version.ToString(2),
                Edition = dbSettings.Edition,
                Licence = licenceValue
            };

            using var licenceApiClient = new LicenceApiClient(false);

            var licenceValidationResponse = await licenceApiClient.Licences.ValidateAsync(licenceValidation);
            ErrorHelper.ValidateLicenceOperationResult(licenceValidationResponse.Result);

            var licence = LicenceStringHelper.DecryptLicence(licenceValue, dbSettings.SerialNo);

            var token = licenceValidationResponse.Token;

            var licenceValidation2 = await ValidateAndUpdateLicenceAsync(licence, token);

            if (licenceValidation2.result != ValidationResult.Valid)
            {
                throw new Exception("Licence details are invalid");
            }
        }

        /// <summary>
        /// Collapses every non-Valid outcome to Edition.Invalid rather than returning whatever
        /// edition the licence text carries.
        /// </summary>
        private Edition GetEdition(string licence, string serialNo, string licenceeName, string licenceeEmailAddress, string licenceeCompany, string edition, bool isSubscription)
        {
            var rcActivator = new BrineRelActivator(licence);

            var resultValue = rcActivator.ValidateLicence(serialNo, licenceeName, licenceeEmailAddress, licenceeCompany, RainyDayVariables.Version.ToString(2), _configurationHelper.Settings.Server, _configurationHelper.Settings.Database, edition, isSubscription);
            if (resultValue.result != ValidationResult.Valid)
            {
                return Edition.Invalid;
            }

            return rcActivator.GetEdition();
        }

        /// <summary>
        /// Settings are read first so the deregistration request carries the details as they were
        /// before the local unregister. Local state is cleared before the server call, so a failed
        /// request still leaves this install unregistered.
        /// </summary>
        public async Task UnRegisterAsync()
        {
            var settings = await _settingsRepository.FindAsync();
            var serialNo = settings.SerialNo;

            await _settingsRepository.UnRegisterAsync();

            using var licenceApiClient = new LicenceApiClient(false);

            var licenceDeRegistration = new LicenceDeRegistration
            {
                SerialNo = serialNo,
                EmailAddress = settings.LicenceeEmailAddresss,
                Name = settings.LicenceeName,
                Company = settings.LicenceeCompany,
                ServerName = _configurationHelper.Settings.Server,
                DabaseName = _configurationHelper.Settings.Database,
                ProductName = "RainyDay Backup",
                ProductVersion = RainyDayVariables.Version.ToString(2),
                Edition = settings.Edition
            };

            var claimResponse = await licenceApiClient.Licences.DeRegisterAsync(licenceDeRegistration);
            ErrorHelper.ValidateLicenceOperationResult(claimResponse);
        }

        /// <summary>
        /// Any exception, including a failed decrypt, is reported as Invalid rather than thrown, so
        /// callers only ever see an edition value.
        /// </summary>
        public async Task<ProductEdition> GetEditionAsync()
        {
            try
            {
                var settings = await _settingsRepository.FindAsync();

                if (settings == null || !settings.Registered || string.IsNullOrWhiteSpace(settings.Licence))
                {
                    return ProductEdition.Invalid;
                }

                // The stored licence is encrypted with a per-record salt and must be decrypted
                // before the activator can read it.
                var licence = EncryptionHelper.DecryptString(settings.Licence, settings.LicenceSalt);

                return EditionHelper.ToLocalEdition(GetEdition(licence, settings.SerialNo, settings.LicenceeName, settings.LicenceeEmailAddresss, settings.LicenceeCompany, settings.Edition, settings.IsSubscription));
            }
            catch (Exception)
            {
                return ProductEdition.Invalid;
            }
        }

        /// <summary>
        /// Local validity is checked first; the online check runs only when that passes. An online
        /// failure overrides a valid local result with InvalidSerialNo and an Invalid edition. A
        /// local failure keeps its own result code, and its diagnostic messages are collected.
        /// </summary>
        public async Task<LicenceCheckResult> ValidateRegistrationAsync()
        {
            var result = new LicenceCheckResult();
            string _licencee = string.Empty;

            var localResult = await CheckLocalRegistrationAsync();
            ProductEdition _edition;
            bool localRegistrationIsValid;

            if (localResult.result == ValidationResult.Valid)
            {
                localRegistrationIsValid = true;
                _edition = localResult.values.Edition;
                _licencee = localResult.values.Licencee;
            }
            else
            {
                localRegistrationIsValid = false;
                _edition = ProductEdition.Invalid;
                // Null check is needed because CheckLocalRegistrationAsync returns null messages
                // on success.
                if (localResult.messages != null && localResult.messages.Any())
                {
                    result.Messages.AddRange(localResult.messages);
                }
            }

            if (localRegistrationIsValid)
            {
                var onlineResult = await ValidateOnlineAsync();
                if (!onlineResult.result)
                {
                    result.Valid = ValidationResult.InvalidSerialNo;
                    result.Details = new LicenceDetails
                    {
                        Edition = ProductEdition.Invalid
                    };
                    if (onlineResult.messages.Any())
                    {
                        result.Messages.AddRange(onlineResult.messages);
                    }
                    return result;
                }
            }

            // For a local failure this carries the specific local result, with an Invalid edition
            // and an empty licencee.
            result.Valid = localResult.result;
            result.Details = new LicenceDetails
            {
                Edition = _edition,
                Licencee = _licencee
            };

            return result;
        }

        /// <summary>
        /// Nothing is held directly; each API client is disposed by its own using declaration.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Never throws: missing registration, failed validation and exceptions all become a
        /// non-Valid result with an Invalid edition and diagnostic messages. Messages are null only
        /// on success.
        /// </summary>
        private async Task<(ValidationResult result, LicenceDetails values, List<string> messages)> CheckLocalRegistrationAsync()
        {
            try
            {
                var settings = await _settingsRepository.FindAsync();

                if (settings == null || !settings.Registered || string.IsNullOrWhiteSpace(settings.Licence))
                {
                    return (ValidationResult.InvalidSerialNo, new LicenceDetails { Edition = ProductEdition.Invalid }, new List<string>
                    {
                        "Func: Licence Empty Null Check",
                        "Settings are empty, system is not registered or licence is blank"
                    });
                }

                var licence = EncryptionHelper.DecryptString(settings.Licence, settings.LicenceSalt);

                var rcActivator = new BrineRelActivator(licence);

                var resultValue = rcActivator.ValidateLicence(settings.SerialNo, settings.LicenceeName, settings.LicenceeEmailAddresss, settings.LicenceeCompany, RainyDayVariables.Version.ToString(2), _configurationHelper.Settings.Server, _configurationHelper.Settings.Database, settings.Edition, settings.IsSubscription);

                if (resultValue.result != ValidationResult.Valid)
                {
                    // The diagnostic lines list every validation input, then any failure stages,
                    // then the decrypted licence text.
                    List<string> messages = new List<string>
                        {
                            "Func: rcActivator.ValidateLicence",
                            $"Server: '{ _configurationHelper.Settings.Server}'",
                            $"Database: '{ _configurationHelper.Settings.Database}'",
                            $"Username: '{ settings.LicenceeName}'",
                            $"Serial No: '{ settings.SerialNo}'",
                            $"Email: '{ settings.LicenceeEmailAddresss}'",
                            $"Company: '{ settings.LicenceeCompany}'",
                            $"Version: '{ RainyDayVariables.Version.ToString(2)}'",
                            $"Edition: '{ settings.Edition}'",
                            $"Is Subscription: '{ settings.IsSubscription}'"
                        };

                    if (resultValue.resultFailureStages.Any())
                    {
                        messages.Add($"{Environment.NewLine} {Environment.NewLine} Validation Errors: {Environment.NewLine}");
                        foreach (var item in resultValue.resultFailureStages)
                        {
                            messages.Add(item.ToString());
                        }
                    }

                    messages.Add($"{Environment.NewLine} {Environment.NewLine} Licence: {Environment.NewLine}");
                    messages.Add(licence);

                    return (resultValue.result, new LicenceDetails { Edition = ProductEdition.Invalid }, messages);
                }

                // Reached only on a Valid result, so CalculateResult here only turns an
                // unrecognised edition into InvalidSerialNo.
                var edition = rcActivator.GetEdition();
                var editionResult = CalculateResult(resultValue.result, EditionHelper.ToLocalEdition(edition));

                return (editionResult.result, new LicenceDetails
                {
                    Edition = editionResult.edition,
                    Licencee = settings.LicenceeName
                }, null);
            }
            catch (Exception ex)
            {
                var messages = new List<string>
                {
                    "Func: CheckLocalRegistrationAsync",
                    ex.Message
                };
                return (ValidationResult.InvalidSerialNo, new LicenceDetails { Edition = ProductEdition.Invalid }, messages);
            }

        }

        /// <summary>
        /// Non-Valid results pass through with edition forced to Invalid; a Valid result with an
        /// Invalid edition becomes InvalidSerialNo. For example (Valid, Invalid) gives
        /// (InvalidSerialNo, Invalid), while a Valid result with a real edition is returned
        /// unchanged.
        /// </summary>
        private static (ValidationResult result, ProductEdition edition) CalculateResult(ValidationResult result, ProductEdition edition)
        {
            if (result != ValidationResult.Valid)
            {
                return (result, ProductEdition.Invalid);
            }
            else
            {
                if (edition == ProductEdition.Invalid)
                {
                    return (ValidationResult.InvalidSerialNo, ProductEdition.Invalid);
                }
            }
            return (result, edition);
        }

        /// <summary>
        /// Confirms registration with the server, using cached tokens where fresh enough and
        /// allowing a grace period when the server cannot be reached. Any other failure becomes
        /// false with messages instead of an exception.
        /// </summary>
        private async Task<(bool result, List<string> messages)> ValidateOnlineAsync()
        {
            try
            {
                var settings = await _settingsRepository.FindAsync();
                var serialToken = settings.SerialToken;
                var licenceToken = settings.LicenceToken;

                // Stays null unless the serial token decrypts. It is set before the licence token
                // is decrypted, so a bad licence token still leaves this date available for the
                // grace check below.
                DateTime? serialTokenDate = null;

                try
                {
                    // Fast path: when both tokens decrypt to dates no older than 30 days, no
                    // network call is made. Any decrypt error falls through to the online check.
                    if (!string.IsNullOrWhiteSpace(serialToken))
                    {
                        serialTokenDate = TokenHelper.DecryptToken(serialToken, settings.SerialNo);

                        if (!serialTokenDate.OlderThan(TimeSpan.FromDays(30)) &&
                            !TokenHelper.DecryptToken(licenceToken, settings.SerialNo).OlderThan(TimeSpan.FromDays(30)))
                        {
                            return (true, null);
                        }
                    }
                }
                catch (Exception)
                {
                    // dont care
                }

                try
                {
                    using var licenceApiClient = new LicenceApiClient(false);
                    var serialValidation = new SerialNoValidation
                    {
                        SerialNo = settings.SerialNo,
                        EmailAddress = settings.LicenceeEmailAddresss,
                        Name = settings.LicenceeName,
                        Company = settings.LicenceeCompany,
                        ServerName = _configurationHelper.Settings.Server,
                        DabaseName = _configurationHelper.Settings.Database,
                        ProductName = "RainyDay Backup",
                        ProductVersion = RainyDayVariables.Version.ToString(2),
                        Edition = settings.Edition
                    };

                    var serialResponse = await licenceApiClient.SerialNumbers.ValidateAsync(serialValidation);
                    ErrorHelper.ValidateSerialNumberOperationResult(serialResponse.Result);
                    // The new serial token is saved before licence validation, so it survives even
                    // if the licence step fails.
                    settings.SerialToken = serialResponse.Token;
                    await _settingsRepository.AddOrUpdateAsync(settings);

                    var licence = EncryptionHelper.DecryptString(settings.Licence, settings.LicenceSalt);
                    // The stored licence is re-encrypted with the serial number into the
                    // serial-keyed form that ClaimLicenceAsync and ValidateLicenceFileAsync
                    // decrypt.
                    var encryptedLicence = LicenceStringHelper.EncryptLicence(licence, settings.SerialNo);

                    var licenceValidation = new LicenceValidation
                    {
                        SerialNo = settings.SerialNo,
                        EmailAddress = settings.LicenceeEmailAddresss,
                        Name = settings.LicenceeName,
                        Company = settings.LicenceeCompany,
                        ServerName = _configurationHelper.Settings.Server,
                        DabaseName = _configurationHelper.Settings.Database,
                        ProductName = "RainyDay Backup",
                        ProductVersion = RainyDayVariables.Version.ToString(2),
                        Edition = settings.Edition,
                        Licence = encryptedLicence
                    };

                    var licenceValidationResponse = await licenceApiClient.Licences.ValidateAsync(licenceValidation);
                    ErrorHelper.ValidateLicenceOperationResult(licenceValidationResponse.Result);
                    settings.LicenceToken = licenceValidationResponse.Token;
                    await _settingsRepository.AddOrUpdateAsync(settings);
                }
                catch (NoServerResponseException)
                {
                    if (serialTokenDate == null)
                    {
                        settings.SerialToken = TokenHelper.GenerateToken(settings.SerialNo);
                        await _settingsRepository.AddOrUpdateAsync(settings);
                        return (true, null);
                    }
                    else
                    {
                        if (!serialTokenDate.OlderThan(TimeSpan.FromDays(3)))
                        {
                            return (true, null);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                var messages = new List<string>
                {
                    "Func: ValidateOnlineAsync",
                    ex.Message
                };
                return (false, messages);
            }

            return (true, null);
        }

        /// <summary>
        /// Returns the stored expiry, which is null when none has been saved.
        /// </summary>
        private async Task<DateTime?> GetLicenceExpiryDate()
        {
            var settings = await _settingsRepository.FindAsync();
            return settings.LicenceExpiry;
        }

        /// <summary>
        /// Checks only the serial key format offline with the key validator; no network call is
        /// made.
        /// </summary>
        private static bool ValidateSerialNo(string serialNo)
        {
            var rcValidator = new Common.KeyValidator.BrineRel.BrineRelKeyValidator();
            if (rcValidator.Validate(serialNo) != AppSoftware.LicenceEngine.KeyVerification.PkvKeyVerificationResult.Valid)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same offline format check, applied to the serial number currently stored in settings.
        /// </summary>
        private async Task<bool> ValidateSerialNoAsync()
        {
            var rcValidator = new Common.KeyValidator.BrineRel.BrineRelKeyValidator();
            var settings = await _settingsRepository.FindAsync();
            if (rcValidator.Validate(settings.SerialNo) != AppSoftware.LicenceEngine.KeyVerification.PkvKeyVerificationResult.Valid)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The offline key check runs before anything is written, so a rejected serial returns
        /// false with settings untouched. The serial token stored here is the one returned by the
        /// claim.
        /// </summary>
        private async Task<bool> RegisterAsync(string serialNo, string licenceeName, string licenceeEmailAddress, string licenceeCompany, string edition, string serialToken, bool isSubscription)
        {
            var rcValidator = new Common.KeyValidator.BrineRel.BrineRelKeyValidator();
            if (rcValidator.Validate(serialNo) != AppSoftware.LicenceEngine.KeyVerification.PkvKeyVerificationResult.Valid)
            {
                return false;
            }

            await _settingsRepository.UpdateRegistrationDetailsAsync(serialNo, licenceeName, licenceeCompany, licenceeEmailAddress, edition, serialToken, isSubscription);

            return true;
        }
    }
}
