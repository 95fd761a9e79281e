/*
 * Stores organisations and picks out the ones due for a backup or a sync, using the DataContext
 * for every query and save. Queries that depend on the edition go through FilterByEdition, or
 * through the matching switch in FindAsync. Both apply Take before any Where, so the cap picks
 * rows first and the filters then run only on those rows. Adds and updates first look for another
 * organisation with the same name or Url and throw through FindDuplicationError. The timestamp
 * methods load a tracked organisation by id, which throws OrganisationNotFoundException when none
 * exists, set DateTime.Now and save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velribex.DevOps.Core.Exceptions;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Logic.Contracts;
using AppSoftware.LicenceEngine.KeyVerification;
using Velribex.DevOps.Core.Enums;
using Velribex.Common.Activation.BrineRel;
using Microsoft.EntityFrameworkCore;

namespace Velribex.DevOps.Logic.Repositories
{
    /// <summary>
    /// Repository for organisations; every edition-limited query caps rows with the organisation
    /// limits of Contants, in FindAsync, FilterByEdition and CountAvailableAsync alike.
    /// </summary>
    internal class OrganisationRepository : RepositoryBase, IOrganisationRepository
    {
        public OrganisationRepository(IDataContextFactory datacontext) : base(datacontext)
        {
        }

        /// <summary>
        /// N is the edition's limit, and the N rows are the first ones in whatever order the
        /// database returns them; Enterprise loads every row, and an edition outside the four cases
        /// returns an empty list without querying.
        /// </summary>
        public async Task<List<Organisation>> FindAsync(ProductEdition edition)
        {
            List<Organisation> result;
            switch (edition)
            {
                case ProductEdition.Free:
                    result = await DataContext.Organisations.Take(Contants.FreeOrgLimit).ToListAsync();
                    break;
                case ProductEdition.Standard:
                    result = await DataContext.Organisations.Take(Contants.StandardOrgLimit).ToListAsync();
                    break;
                case ProductEdition.Professional:
                    result = await DataContext.Organisations.Take(Contants.ProfessionalOrgLimit).ToListAsync();
                    break;
                case ProductEdition.Enterprise:
                    result = await DataContext.Organisations.ToListAsync();
                    break;
                default:
                    return new List<Organisation>();
            }
            return result;
        }

        /// <summary>
        /// Loads each organisation's Projects collection eagerly in the same query.
        /// </summary>
        public async Task<List<Organisation>> FindWithProjectsAsync() => await DataContext.Organisations.Include(x => x.Projects).ToListAsync();

        /// <summary>
        /// Loads the backups and, for each backup, its projects, so callers can walk the whole
        /// graph without further queries.
        /// </summary>
        public async Task<List<Organisation>> FindWithBackupsAsync() =>
            await DataContext.Organisations.Include(x => x.Backups)
                .ThenInclude(y => y.Projects)
                .ToListAsync();

        /// <summary>
        /// An enabled organisation is pending if it has never been backed up and its
        /// BackupStartTime has passed, or its NextBackup has passed, or it has no NextBackup, or a
        /// forced backup was requested. Times are compared with local DateTime.Now, and the edition
        /// cap is applied before this filter.
        /// </summary>
        public async Task<List<Organisation>> FindPendingAsync(ProductEdition edition)
        {
            return await FilterByEdition(DataContext.Organisations.AsQueryable(), edition)
                                .Where(x => x.Enabled && 
                                ((x.LastBackedUp.HasValue == false && x.BackupStartTime < DateTime.Now) ||
                                (x.NextBackup.HasValue && x.NextBackup < DateTime.Now)||
                                x.NextBackup.HasValue == false||
                                x.ForcedBackupRequested.Equals(true))).ToListAsync();
        }

        /// <summary>
        /// Throws instead of returning null, so the delete and timestamp methods can use the result
        /// directly.
        /// </summary>
        public async Task<Organisation> FindAsync(int organisationId)
        {
                var result = await DataContext.Organisations.FirstOrDefaultAsync(x => x.Id.Equals(organisationId));
                if (result == null)
                    throw new OrganisationNotFoundException();
                return result;
        }

        /// <summary>
        /// A row matches when either its Url or its Name is equal to the given value. With
        /// dontThrow set, a miss returns null. With withOutTracking set, the result is not tracked,
        /// so changes made to it are not saved by SaveChangesAsync.
        /// </summary>
        public async Task<Organisation> FindAsync(string name, string url, bool dontThrow = false, bool withOutTracking=false)
        {
            IQueryable<Organisation> query;
            if (withOutTracking)
                query = DataContext.Organisations.AsNoTracking();
            else query = DataContext.Organisations;

            var result = await query.FirstOrDefaultAsync(x => x.Url.Equals(url) || x.Name.Equals(name));
            if (result == null && !dontThrow)
                throw new OrganisationNotFoundException();

            return result;
        }

        /// <summary>
        /// Any existing organisation that shares the name or the Url makes this method throw;
        /// otherwise it inserts the organisation, saves it and returns its Id as it stands after
        /// the save.
        /// </summary>
        public async Task<int> AddAsync(Organisation organisation)
        {
            var existing = await FindAsync(organisation.Name, organisation.Url, true, true);
            if (existing != null)
            {
                // This throws whenever the Ids differ. When the Ids are the same, the checks below
                // throw with the same messages, so any match ends in an exception.
                FindDuplicationError(existing, organisation);

                var hasUrlDuplicate = existing.Url.Equals(organisation.Url, StringComparison.OrdinalIgnoreCase) ? "Url" : "";
                var hasNameDuplicate = existing.Name.Equals(organisation.Name, StringComparison.OrdinalIgnoreCase) ? "Name" : "";

                if (!string.IsNullOrWhiteSpace(hasUrlDuplicate) && !string.IsNullOrWhiteSpace(hasNameDuplicate))
                    throw new Exception("The Name and Url are already in use");

                if (!string.IsNullOrWhiteSpace(hasUrlDuplicate) && string.IsNullOrWhiteSpace(hasNameDuplicate))
                    throw new Exception("The Url is already in use");


                throw new Exception("The Name is already in use");
            }

            DataContext.Organisations.Add(organisation);
            await DataContext.SaveChangesAsync();
            return organisation.Id;
        }

        public async Task<int> UpdateAsync(Organisation organisation)
        {
            // Yields 0, the default, when no row has organisation.Id, and also when
            // organisation.Id is itself 0.
            var existingId = await DataContext.Organisations.Select(x => x.Id).FirstOrDefaultAsync(x => x.Equals(organisation.Id));
            // A name or Url match on another organisation makes the update, or the add, throw
            // before anything is attached.
            var existingOrg = await DataContext.Organisations.AsNoTracking().FirstOrDefaultAsync(x => x.Id != organisation.Id && (x.Url.Equals(organisation.Url) || x.Name.Equals(organisation.Name)));
            if (existingOrg != null)
                FindDuplicationError(existingOrg, organisation);

            // When the Id is found, the organisation is attached and updated; when it is not, the
            // organisation is added as a new row.
            if (existingId != default)
            {


                DataContext.Organisations.Attach(organisation);
                DataContext.Organisations.Update(organisation);

                // Each child collection is walked so that every project, repository, branch, wiki,
                // pipeline and work item type is attached and marked for update. A null collection
                // anywhere in this graph throws NullReferenceException here.
                foreach (var project in organisation.Projects)
                {
                    DataContext.Projects.Attach(project);
                    DataContext.Projects.Update(project);

                    foreach (var repository in project.Repositories)
                    {
                        DataContext.Repositories.Attach(repository);
                        DataContext.Repositories.Update(repository);

                        foreach (var branch in repository.Branches)
                        {
                            DataContext.Branches.Attach(branch);
                            DataContext.Branches.Update(branch);
                        }
                    }

                    foreach (var wiki in project.Wikis)
                    {
                        DataContext.Wikis.Attach(wiki);
                        DataContext.Wikis.Update(wiki);
                    }

                    foreach (var pipeline in project.Pipelines)
                    {
                        DataContext.Pipelines.Attach(pipeline);
                        DataContext.Pipelines.Update(pipeline);
                    }

                    foreach (var wit in project.WorkItemTypes)
                    {
                        DataContext.WorkItemTypes.Attach(wit);
                        DataContext.WorkItemTypes.Update(wit);
                    }
                }
            }
            else DataContext.Organisations.Add(organisation);

            await DataContext.SaveChangesAsync();
            return organisation.Id;
        }

        /// <summary>
        /// Returns only when both organisations have the same Id. For example, with an old Url "a"
        /// and name "X", and a new Url "A" and name "Y", the Urls match ignoring case and the
        /// message is "The Url is already in use". When neither field matches, it still throws with
        /// the Name message.
        /// </summary>
        public void FindDuplicationError(Organisation oldItem, Organisation newItem)
        {
            if (oldItem.Id == newItem.Id)
                return;

            var hasUrlDuplicate = oldItem.Url.Equals(newItem.Url, StringComparison.OrdinalIgnoreCase) ? "Url" : "";
            var hasNameDuplicate = oldItem.Name.Equals(newItem.Name, StringComparison.OrdinalIgnoreCase) ? "Name" : "";

            if (!string.IsNullOrWhiteSpace(hasUrlDuplicate) && !string.IsNullOrWhiteSpace(hasNameDuplicate))
                throw new Exception("The Name and Url are already in use");

            if (!string.IsNullOrWhiteSpace(hasUrlDuplicate) && string.IsNullOrWhiteSpace(hasNameDuplicate))
                throw new Exception("The Url is already in use");


            throw new Exception("The Name is already in use");
        }


        /// <summary>
        /// The lookup throws for an unknown id before anything is removed.
        /// </summary>
        public async Task DeleteOrganisationAsync(int organisationId)
        {
            var orgToDelete = await FindAsync(organisationId);
            DataContext.Organisations.Remove(orgToDelete);
            await DataContext.SaveChangesAsync();
        }

        public async Task UpdateSyncTimestamp(int organisationId)
        {
            // The organisation comes back tracked, so setting LastSynced and saving is enough to
            // persist it.
            var org = await FindAsync(organisationId);
            org.LastSynced = DateTime.Now;
            await DataContext.SaveChangesAsync();
        }

        public async Task UpdateBackupTimeAsync(int organisationId)
        {
            var org = await FindAsync(organisationId);

            // LastBackedUp is set first so that its .Value below is never null.
            org.LastBackedUp = DateTime.Now;

            // After a normal backup, the next time is computed from the new LastBackedUp. After a
            // forced backup, only the flag is cleared and NextBackup keeps its old value.
            if (org.ForcedBackupRequested == false)
                org.CalculateNextBackup(org.LastBackedUp.Value);
            else org.ForcedBackupRequested = false;

            await DataContext.SaveChangesAsync();
        }


        /// <summary>
        /// Same steps as the id overload, but on an instance already in hand; the changes are
        /// written only if the DataContext is tracking that instance.
        /// </summary>
        public async Task UpdateBackupTimeAsync(Organisation organisation)
        {
            organisation.LastBackedUp = DateTime.Now;

            if (organisation.ForcedBackupRequested == false)
                organisation.CalculateNextBackup(organisation.LastBackedUp.Value);
            else organisation.ForcedBackupRequested = false;

            await DataContext.SaveChangesAsync();
        }



        /// <summary>
        /// Only LastWorkItemSync is stamped; no next time is calculated.
        /// </summary>
        public async Task UpdateWorkItemBackupTimeAsync(int organisationId)
        {
            var org = await FindAsync(organisationId);

            org.LastWorkItemSync = DateTime.Now;

            await DataContext.SaveChangesAsync();
        }


        /// <summary>
        /// Pending means enabled and either never synced or last synced more than 60 minutes ago.
        /// For example, LastSynced at 10:00 becomes pending just after 11:00.
        /// </summary>
        public async Task<List<Organisation>> FindPendingSyncAsync(ProductEdition edition)
        {
            return await FilterByEdition(DataContext.Organisations.AsQueryable(), edition)        
                            .Where(x =>x.Enabled&&
                            (x.LastSynced.HasValue == false ||  x.LastSynced.Value.AddMinutes(60) < DateTime.Now)).ToListAsync();
        }


        /// <summary>
        /// Same cap and predicate as FindPendingSyncAsync, but the count is done in the database.
        /// </summary>
        public async Task<int> CountPendingSyncAsync(ProductEdition edition)
        {
            return await FilterByEdition(DataContext.Organisations.AsQueryable(), edition)
                             .Where(x => x.Enabled &&
                             (x.LastSynced.HasValue == false || x.LastSynced.Value.AddMinutes(60) < DateTime.Now)).CountAsync();
        }

        private IQueryable<Organisation> FilterByEdition(IQueryable<Organisation> target, ProductEdition edition)
        {
            switch (edition)
            {
                case ProductEdition.Free:
                    return target.Take(Contants.FreeOrgLimit);
                case ProductEdition.Standard:
                    return target.Take(Contants.StandardOrgLimit);
                case ProductEdition.Professional:
                    return target.Take(Contants.ProfessionalOrgLimit);
                case ProductEdition.Enterprise:
                    return target;
                default:
                    // An edition outside the four cases gives an empty query instead of throwing.
                    return target.Take(0);
            }
        }

        /// <summary>
        /// Returns -1 for Enterprise, otherwise the remaining free slots, never below 0; e.g.
        /// Standard with 1 stored returns 2 - 1 = 1.
        /// </summary>
        public async Task<int> CountAvailableAsync(ProductEdition edition)
        {
            if (edition.Equals(ProductEdition.Enterprise))
                return -1;

            // For an edition outside the switch, the limit stays 0 and FilterByEdition returns no
            // rows, so the result is 0.
            var limit = 0;

            switch (edition)
            {
                case ProductEdition.Free:
                    limit = Contants.FreeOrgLimit;
                    break;
                case ProductEdition.Standard:
                    limit = Contants.StandardOrgLimit;
                    break;
                case ProductEdition.Professional:
                    limit = Contants.ProfessionalOrgLimit;
                    break;

            }

            // The rows are loaded and then counted. Since the query is capped at the limit, the
            // count lies between 0 and the limit, and an edition that is full returns 0.
            var count = (await FilterByEdition(DataContext.Organisations.AsQueryable(), edition).ToListAsync()).Count;

            if (count == limit)
                return 0;

            if (count > limit)
                return 0;

            if (limit - count < 0)
                return 0;
            
            return limit - count;
        }
    }
}
