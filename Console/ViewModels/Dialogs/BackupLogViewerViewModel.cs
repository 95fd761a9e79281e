/*
 * Lists organisations that have backups and, for the selected one, its backups with the highest id
 * first. LoadAsync clears the selection, queries the organisations with their backups and orders
 * them by most recent backup. Selecting an organisation rebuilds Backups from that organisation's
 * own list, and ReloadCommand repeats the whole load.
 */
using Velribex.DevOps.Entities;
using Velribex.DevOps.Logic.Contracts;
using Console.ViewModels.Backups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Mvvm;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Console.ViewModels.Dialogs
{
    

    public class BackupLogViewerViewModel : ViewModel
    {
        private ObservableCollection<OrganisationItemViewModel> _organisations;
        private OrganisationItemViewModel _selectedOrganisation;
        private ObservableCollection<BackupItemViewModel> backupEntries;
        private BackupItemViewModel _selectedBackup;

        public ObservableCollection<OrganisationItemViewModel> Organisations
        {
            get => _organisations; set
            {
                _organisations = value;
                NotifyPropertyChanged(nameof(Organisations));
            }
        }
        public OrganisationItemViewModel SelectedOrganisation
        {
            get => _selectedOrganisation; set
            {
                _selectedOrganisation = value;
                NotifyPropertyChanged(nameof(SelectedOrganisation));
                // With no organisation selected, Backups becomes an empty collection rather than
                // null.
                var backups = new List<BackupItemViewModel>();
                if (_selectedOrganisation is not null)
                    backups = _selectedOrganisation.Backups;

                // Descending Id puts the highest id first, e.g. ids 4, 9 and 7 become 9, 7, 4.
                Backups = backups.OrderByDescending(x => x.Id).ToObservable();
            }
        }

        public ObservableCollection<BackupItemViewModel> Backups
        {
            get => backupEntries; set
            {
                backupEntries = value;
                NotifyPropertyChanged(nameof(Backups));
            }
        }
        public BackupItemViewModel SelectedBackup
        {
            get => _selectedBackup; set
            {
                try
                {
                    // Only stores the value; no change notice is raised for SelectedBackup.
                    if (_selectedBackup != value)
                        _selectedBackup = value;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public ICommand ReloadCommand
        {
            get
            {
                // Each read of the property builds a new command that runs a full reload.
                return new DelegateCommand(async () =>
                {
                    await LoadAsync();
                });
            }
        }




        public BackupLogViewerViewModel()
        {

        }

        public async Task LoadAsync()
        {
            try
            {
                IsBusy = true;
                // Clearing the selection first also empties Backups, through the
                // SelectedOrganisation setter.
                SelectedOrganisation = null;

                using var orgRepo = ServiceHost.GetRequiredService<IOrganisationRepository>();

                var orgs = await orgRepo.FindWithBackupsAsync();
                var viewModels = orgs.BuildViewModelList();
                // Organisations with a last-backup time come first, latest first, and those never
                // backed up follow, e.g. yesterday, then last week, then never.
                Organisations = viewModels.OrderByDescending(x => x.LastBackedUp.HasValue).ThenByDescending(x => x.LastBackedUp).ToObservable();

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                NotifyErrorOccurred(ex);
            }
        }
    }
}
