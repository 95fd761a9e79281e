/*
 * Holds the display state of one organisation entry in a menu: its name, enabled flag, type and
 * backup state, turned into two derived strings for binding. Title and LastBackedStringValue are
 * worked out on every read, so the setters of the fields they read also raise change notifications
 * for them.
 */
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Entities.Enums;
using System;
using System.Mvvm;

namespace Console.ViewModels.Organisation
{
    public class OrganisationMenuItem : ViewModel
    {
        private string _name;
        private bool _isEnabled;
        private BackupStatus _backupStatus;
        public int OrganisationId { get; set; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;

                NotifyPropertiesChanged(nameof(Name), nameof(Title));
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;

                NotifyPropertiesChanged(nameof(IsEnabled), nameof(Title));
            }
        }

        public OrganisationType OrganisationType { get; set; }

        /// <summary>
        /// Appends " (Disabled)" when IsEnabled is false, so a disabled item named Sales reads
        /// "Sales (Disabled)".
        /// </summary>
        public string Title
        {
            get
            {
                if (!IsEnabled)
                    return Name + " (Disabled)";

                return Name;
            }
        }

        public BackupStatus Status
        {
            get => _backupStatus;
            set
            {
                _backupStatus = value;
                // LastBackedStringValue reads Status, so it is refreshed with it.
                NotifyPropertiesChanged(nameof(Status), nameof(LastBackedStringValue));
            }
        }
        public DateTime? LastBackedUp { get; set; }
        /// <summary>
        /// Checks run in order: NeverBackedUp comes first, then InProgress or a missing
        /// LastBackedUp both give "In Progress", so a Pending item with no date also reads "In
        /// Progress". Any other status that has a date shows DateTime.ToString in the current
        /// culture.
        /// </summary>
        public string LastBackedStringValue
        {
            get
            {
                string backedUpValue = string.Empty;

                if (Status == BackupStatus.NeverBackedUp)
                {
                    backedUpValue = "Never backed up";
                }
                else if (Status == BackupStatus.InProgress || !LastBackedUp.HasValue)
                {
                    backedUpValue = "In Progress";
                }
                else if (Status == BackupStatus.Pending)
                {
                    backedUpValue = "Pending";
                }
                else
                {
                    backedUpValue = LastBackedUp.Value.ToString();
                }


                return backedUpValue;
            }
        }        
        /// <summary>
        /// Assigns through the Status property, so the starting NeverBackedUp value also raises
        /// notifications for Status and the backup text.
        /// </summary>
        public OrganisationMenuItem()
        {
            Status = BackupStatus.NeverBackedUp;
        }
    }
}
