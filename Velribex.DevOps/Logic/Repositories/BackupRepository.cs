/*
 * Reads backup records and their feed snapshots by id, and loads related collections in the same
 * query so callers can walk the result without further queries. Looking up a single backup or
 * project backup throws when the id matches nothing. Feed lookups return an empty list instead.
 * Organisation-level feeds are told apart from project feeds by having no project id.
 */
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Logic.Contracts;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velribex.DevOps.Logic.Repositories
{
    public class BackupRepository : RepositoryBase, IBackupRepository
    {

        public BackupRepository(IDataContextFactory datacontext)
            : base(datacontext)
        {
        }

        public async Task<BackupEntry> FindAsync(int backupId)
        {
            // Organisation and Projects are pulled in by this query through Include; without them
            // these navigation properties are not loaded by this call.
            var backup = await DataContext.Backups.Include(x => x.Organisation)
                                             .Include(x => x.Projects)
                                             .FirstOrDefaultAsync(x => x.Id.Equals(backupId));

            if (backup == null)
            {
                throw new Exception("Unable to find the backup");
            }

            return backup;
        }

        /// <summary>
        /// Returns only the feeds of the given backup that have no ProjectId, so project-scoped
        /// feeds of the same backup are left out.
        /// </summary>
        public async Task<List<BackupFeed>> FindOrganisastionFeedsAsync(int backupId)
        {
            return await DataContext.FeedBackups.Include(x => x.Artifacts)
               .Where(x => x.BackupId.Equals(backupId)
                        && !x.ProjectId.HasValue)
               .ToListAsync();
        }

        public async Task<BackupProject> FindProjectDetails(int projectBackupId)
        {
            var project = await DataContext.ProjectBackups.Include(x => x.Repositories)
                                            .Include(x => x.WorkItems)
                                            .FirstOrDefaultAsync(x => x.Id.Equals(projectBackupId));

            if (project == null)
            {
                throw new Exception("Unable to find the selected project");
            }

            return project;
        }

        /// <summary>
        /// Matches on ProjectId alone, so the argument is a project backup's id, not a backup id;
        /// rows with a null ProjectId never match.
        /// </summary>
        public async Task<List<BackupFeed>> FindProjectFeedsAsync(int projectBackupId)
        {
            return await DataContext.FeedBackups
              .Include(x => x.Artifacts)
              .Where(x => x.ProjectId.Equals(projectBackupId)).ToListAsync();
        }
    }
}
