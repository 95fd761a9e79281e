/*
 * Copies an organisation's id, name and last backup time and wraps each of its backup entries in a
 * BackupItemViewModel. This gives the backup log a fixed snapshot with one row per run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Mvvm;

namespace Console.ViewModels.Backups
{
    /// <summary>
    /// An organisation with its backup runs, as the backup log lists it.
    /// </summary>
    public class OrganisationItemViewModel : ViewModel
    {
        public int Id { get; }
        public string Name { get; }
        public DateTime? LastBackedUp { get; }
        public List<BackupItemViewModel> Backups { get; }

        public OrganisationItemViewModel(Velribex.DevOps.Entities.Organisation organisation)
        {
            Id = organisation.Id;
            Name = organisation.Name;
            LastBackedUp = organisation.LastBackedUp;
            // A null Backups collection becomes an empty list, so an organisation that has no
            // loaded runs still lists, with no rows, instead of throwing.
            Backups = (organisation.Backups ?? new()).Select(x => new BackupItemViewModel(x)).ToList();
        }
    }
}
