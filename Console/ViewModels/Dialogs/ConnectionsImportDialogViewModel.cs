/*
 * Imports organisation connections from a CSV file chosen by the user. LoadAsync runs first: it
 * reads the licence edition and the number of free connection slots, where -1 means no limit.
 * BrowseFilesCommand reads the file, cuts the rows to the free slots and stores them in
 * _importables. ImportCommand then walks those rows and adds each one, skipping any that lack a
 * field, clash with an existing organisation, fail a live connection test or have an unreadable
 * expiry date. CancelCommand closes the dialog and reports whether anything was added.
 */
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Mvvm;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Console.ViewModels.Dialogs
{


    public class ConnectionsImportDialogViewModel : ViewModel
    {
        private string _log;
        private ProductEdition _licenceEdition;
        /// <summary>
        /// Free slots from the licence check; -1 means unlimited. It stays 0 until LoadAsync runs,
        /// and at 0 every browsed file is cut to no rows.
        /// </summary>
        private int availableSpaces;
        /// <summary>
        /// Rows chosen by the last browse, already cut to the free slots. It is null before a
        /// browse, after a failed browse, or when the file had no rows.
        /// </summary>
        private List<ConnectionImport> _importables;
        /// <summary>
        /// Set once any row is added and never reset, so Cancel can report whether the dialog
        /// changed anything.
        /// </summary>
        private bool _imported;
        private string _csvPath;

        public string Log { get => _log; set { _log = value; NotifyPropertyChanged(nameof(Log)); } }

        public string CSVPath
        {
            get => _csvPath; set
            {
                _csvPath = value;
                NotifyPropertyChanged(nameof(CSVPath));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        // The flag tells the caller whether any organisation was added.
                        NotifyOnComplete(_imported);
                    }
                    catch (Exception ex)
                    {
                        NotifyErrorOccurred(ex);
                    }


                });
            }
        }

        public ICommand BrowseFilesCommand
        {
            get
            {

                return new DelegateCommand(() =>
                {

                    try
                    {
                        Log = string.Empty;
                        _importables = null;
                        // The getter builds a new command on every read, so this notice makes
                        // bindings fetch one whose can-execute check sees the cleared rows.
                        NotifyPropertyChanged(nameof(ImportCommand));

                        var openFileDialog = new OpenFileDialog
                        {
                            Title = "Select the Comma-Separated Values (CSV) file.",
                            Filter = "Text File (*.csv) | *.csv"
                        };

                        if (openFileDialog.ShowDialog() == true && !string.IsNullOrWhiteSpace(openFileDialog.FileName))
                        {
                            CSVPath = openFileDialog.FileName;

                            var csvConfig = new CsvConfiguration(CultureInfo.InvariantCulture)
                            {
                                PrepareHeaderForMatch = args => args.Header.Trim()
                            };


                            using var reader = new StreamReader(openFileDialog.FileName);
                            using var csv = new CsvReader(reader, csvConfig);

                            // ToList reads every record while the file is still open; the using
                            // declarations close it when the lambda returns.
                            var importables = csv.GetRecords<ConnectionImport>().ToList();

                            if (!importables.Any())
                            {
                                Log += "No connections found" + Environment.NewLine;
                                return;
                            }

                            // Example: with 3 free slots, a file of 2 rows is kept whole, while a
                            // file of 5 rows goes to the else branch and keeps only the first 3.
                            if (availableSpaces == -1 || importables.Count <= availableSpaces)
                            {
                                Log += $"Found {importables.Count} to import" + Environment.NewLine;

                                _importables = importables;
                            }
                            else
                            {
                                Log += $"Too many connections found.  Only the first {availableSpaces} connection(s) will be imported." + Environment.NewLine;
                                _importables = importables.Take(availableSpaces).ToList();
                            }

                            // Notifies again so the import command is re-read and can enable for
                            // the new rows.
                            NotifyPropertyChanged(nameof(ImportCommand));
                        }
                    }
                    catch (Exception ex)
                    {
                        NotifyErrorOccurred(ex);
                    }
                });
            }
        }

        public ICommand ImportCommand
        {
            get
            {
                // The second lambda is the can-execute check. It needs rows, an edition other than
                // Unregistered or Invalid, and either no limit or at least one free slot.
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        Log = string.Empty;

                        Log += "Begining import..." + Environment.NewLine;
                        IsBusy = true;

                        using var scope = ServiceHost.Scope;
                        using var orgRepo = ServiceHost.GetRequiredService<IOrganisationRepository>(scope);
                        var devOpsFactory = ServiceHost.GetRequiredService<IDevOpsProviderFactory>(scope);

                        // Each row is handled on its own: a problem is logged and the loop moves
                        // to the next row, so one bad row never stops the rest.
                        foreach (var connection in _importables)
                        {
                            Log += "Importing.." + connection.Name + " - " + connection.URL + Environment.NewLine;

                            // Values are trimmed before checking, so a field holding only spaces
                            // counts as missing.
                            var connectionUrl = connection.URL?.Trim();
                            var connectionName = connection.Name?.Trim();
                            var connectionPat = connection.PAT?.Trim();
                            var connectionPATExpiry = connection.PATExpiry?.Trim();


                            try
                            {

                                // These checks throw only to reach the catch below, which logs the
                                // message and skips the row.
                                if (string.IsNullOrWhiteSpace(connectionUrl))
                                    throw new Exception("URL cannot be null");

                                if (string.IsNullOrWhiteSpace(connectionName))
                                    throw new Exception("Name cannot be null");

                                if (string.IsNullOrWhiteSpace(connectionPat))
                                    throw new Exception("Personal Access Token (PAT) cannot be null");

                                if (string.IsNullOrWhiteSpace(connectionPATExpiry))
                                    throw new Exception("PAT Expiry cannot be null");

                            }
                            catch (Exception ex)
                            {
                                Log += "Skipping, " + ex.Message + Environment.NewLine;
                                continue;

                            }


                            // One lookup covers both kinds of clash; the name comparison below
                            // decides which message is logged.
                            var existing = await orgRepo.FindAsync(connectionName, connectionUrl, true);

                            if (existing is not null)
                            {
                                // A name match, ignoring case, is reported as a name clash; any
                                // other hit is reported as a URL clash.
                                if (existing.Name.Equals(connectionName, StringComparison.OrdinalIgnoreCase))
                                {
                                    Log += "Skipped, Name = " + connection.Name + " is already in use" + Environment.NewLine;
                                    continue;
                                }
                                else
                                {
                                    Log += "Skipped, URL = " + connection.URL + " is already registered" + Environment.NewLine;
                                    continue;
                                }
                            }

                            //test connection.
                            try
                            {
                                var type = (OrganisationType)connection.Type;
                                // The connection is tested before the expiry date is parsed, so a
                                // row with a bad date is still tested first.
                                await devOpsFactory.TestConnectionAsync(type, connectionUrl, connectionPat);


                            }
                            catch (Exception ex)
                            {
                                Log += "Skipping, cannot connect to: " + connectionUrl + " - " + ex.Message + Environment.NewLine;
                                continue;
                            }

                            // This initial value is never kept: the date is either parsed below or
                            // the row is skipped.
                            var patExpiry = DateTime.Now;
                            try
                            {
                                // DateTime.Parse uses the current culture, so the accepted date
                                // formats follow the machine's regional settings.
                                patExpiry = DateTime.Parse(connectionPATExpiry);
                            }
                            catch (Exception ex)
                            {
                                Log += $"Skipping, cannot convert date for connection named: {connectionName} - {connectionPATExpiry} - {ex.Message}" + Environment.NewLine;
                                continue;
                            }

                            try
                            {
                                // New organisations start enabled, with their first backup
                                // scheduled one day from the moment of import.
                                var organisation = new Velribex.DevOps.Entities.Organisation
                                {
                                    Name = connectionName,
                                    Enabled = true,
                                    Url = connectionUrl,
                                    PAT = connectionPat,
                                    PATExpiry = patExpiry,
                                    BackupStartTime = DateTime.Now.AddDays(1),
                                    OrganisationType = (OrganisationType)connection.Type
                                };

                                await orgRepo.AddAsync(organisation);
                                _imported = true;
                            }
                            catch (Exception ex)
                            {
                                Log += "Skipping, error adding connection named: " + connectionName + " - " + ex.Message + Environment.NewLine;
                                continue;
                            }

                            Log += "Imported.." + connectionName + " - " + connectionUrl + Environment.NewLine;

                        }

                        // Reached after the loop whether or not any row was imported.
                        IsBusy = false;
                        Log += "Import Complete" + Environment.NewLine;
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        NotifyErrorOccurred(ex);
                    }



                }, () =>
                {
                    //not imports to import return false
                    if (_importables is null || _importables.Count == 0) return false;

                    //if the licence required but is not available, return false
                    if (_licenceEdition == ProductEdition.Unregistered || _licenceEdition == ProductEdition.Invalid) return false;

                    //no restrictions
                    if (availableSpaces == -1) return true;

                    //unable to import
                    if (availableSpaces < 1) return false;

                    //some imports available
                    return true;
                });
            }

        }

        public bool ShowFullMessage
        {
            get
            {
                // True only when the licence sets a limit and no slots remain: 0 gives true, while
                // -1 or 2 give false.
                return availableSpaces != -1 && availableSpaces < 1;
            }
        }

        public ConnectionsImportDialogViewModel()
        {

        }

        /// <summary>
        /// Completes before browsing or importing, since the slot count and edition decide how many
        /// rows are kept and whether import is allowed.
        /// </summary>
        internal async Task LoadAsync()
        {
            using var scope = ServiceHost.Scope;
            using var orgRepo = ServiceHost.GetRequiredService<IOrganisationRepository>(scope);
            using var licenceHelper = ServiceHost.GetRequiredService<ILicenceHelper>(scope);

            _licenceEdition = await licenceHelper.GetEditionAsync();
            // The free slot count is asked for with the edition just read, so this call has to
            // come after the edition lookup.
            availableSpaces = await orgRepo.CountAvailableAsync(_licenceEdition);

            // Refreshes derived values such as ShowFullMessage so they reflect the new edition and
            // slot count.
            NotifyAllPropertiesDidChange();
        }
    }
}
