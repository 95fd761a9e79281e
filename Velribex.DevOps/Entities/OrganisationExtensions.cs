/*
 * Extension methods on Organisation: one sets NextBackup by adding BackupTimespan units of the
 * schedule's period to a given time, and the other rates PATExpiry against the current local time.
 * CheckPAT tests its cases in order, so the first match wins.
 */
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Entities.Enums;
using System;

namespace Velribex.DevOps.Entities
{
    public static  class OrganisationExtensions 
    {
        public static void CalculateNextBackup(this Organisation organisation, DateTime updated)
        {
            // Schedule values that have no case here leave NextBackup as it was.
            switch (organisation.BackupSchedule)
            {
                case BackupScheduleType.Hourly:
                    organisation.NextBackup = updated.AddHours(organisation.BackupTimespan); 
                    break;
                case BackupScheduleType.Daily:
                    organisation.NextBackup = updated.AddDays(organisation.BackupTimespan);
                    break;
                case BackupScheduleType.Weekly:
                    // Weeks are counted as days, so a timespan of 2 adds 14 days.
                    organisation.NextBackup = updated.AddDays(organisation.BackupTimespan * 7);
                    break;
                case BackupScheduleType.Monthly:
                    // AddMonths takes only whole months, so the cast drops any fraction, and a day
                    // past the end of a shorter month is moved back to that month's last day.
                    organisation.NextBackup = updated.AddMonths((int)organisation.BackupTimespan);
                    break;
            }
        }

        /// <summary>
        /// Expired once PATExpiry has passed, Expiring within a week of it, otherwise Ok; with no
        /// expiry date set the token is taken as Ok and the remote decides.
        /// </summary>
        public static PATStatus CheckPAT(this Organisation organisation)
        {
            if (!organisation.PATExpiry.HasValue) return PATStatus.Ok;
            // An expiry equal to the current local time already counts as Expired.
            if (organisation.PATExpiry.Value <= DateTime.Now) return PATStatus.Expired;
            if (organisation.PATExpiry.Value.Until() <= TimeSpan.FromDays(7)) return PATStatus.Expiring;
            return PATStatus.Ok;
        }
    }
}
