/*
 * Keeps the stored wikis in step with the remote through the data context from RepositoryBase.
 * Reads and clean-up reach the organisation through each wiki's Project navigation. Each write
 * method makes one SaveChangesAsync call for its whole batch.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Logic.Contracts;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velribex.DevOps.Logic.Repositories
{
    internal class WikiRepository : RepositoryBase, IWikiRepository
    {
        public WikiRepository(IDataContextFactory dataContextFactory) : base(dataContextFactory)
        {
        }

        public async Task<IEnumerable<ProjectWiki>> FindWikisAsync(int organisationId)
        {
            // The filter runs in the database through the Project navigation, so only wikis linked
            // to a project of this organisation are returned.
            return await DataContext.Wikis.Where(x => x.Project.OrganisationId.Equals(organisationId)).ToListAsync();
        }

        /// <summary>
        /// A wiki is identified by project and remote Id; a stored one takes the new name, url and
        /// type.
        /// </summary>
        public async Task AddAsync(IEnumerable<ProjectWiki> wikis)
        {
            foreach (var wiki in wikis)
            {
                // This queries the database, not the entities added earlier in this loop, so two
                // input wikis with the same project and remote Id are both added.
                var existing = await DataContext.Wikis.FirstOrDefaultAsync(x => x.ProjectId.Equals(wiki.ProjectId) && x.RemoteId.Equals(wiki.RemoteId));
                if (existing == null)
                {
                    DataContext.Wikis.Add(wiki);
                }
                else
                {
                    // Only name, url and type are copied; the stored row keeps its own Id and
                    // other fields, and the input object is never attached.
                    existing.Name = wiki.Name;
                    existing.Url = wiki.Url;
                    existing.Type = wiki.Type;
                }
            }

            await DataContext.SaveChangesAsync();
        }

        /// <summary>
        /// Deletes the organisation's stored wikis whose remote Id is not in liveRemoteIds.
        /// </summary>
        public async Task CleanAsync(IOrganisation organisation, IEnumerable<Guid> liveRemoteIds)
        {
            // An empty liveRemoteIds excludes nothing, so every wiki of the organisation is
            // deleted.
            var removed = await DataContext.Wikis.Where(x => x.Project.OrganisationId.Equals(organisation.Id) && !liveRemoteIds.Contains(x.RemoteId)).ToListAsync();
            DataContext.Wikis.RemoveRange(removed);

            await DataContext.SaveChangesAsync();
        }
    }
}
