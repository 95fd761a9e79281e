/*
 * Manages two kinds of per-organisation feed rows: feeds in use (ArtifactFeed) and feeds
 * discovered as available (AvailableFeed). Adds and deletes save straight away. Adding an in-use
 * feed whose Url is already stored for the organisation throws, while the available-feed add skips
 * it. CleanUpAvailableFeedsAsync ties the two sets together by RemoteID: it removes stale
 * available feeds and, when any exist, the in-use feeds whose RemoteIDs are also missing, all in
 * one save. The organisation is looked up before each add.
 */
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
    internal class FeedRepository : RepositoryBase, IFeedRepository
    {
        private readonly IOrganisationRepository _organisationRepository;
        

        public FeedRepository(IDataContextFactory datacontext, IOrganisationRepository organisationRepository) : base(datacontext)
        {
            _organisationRepository = organisationRepository;
         
        }

        /// <summary>
        /// A null, empty or whitespace projectRemoteId leaves the project filter off and returns
        /// every feed of the organisation.
        /// </summary>
        public async Task<IEnumerable<ArtifactFeed>> FindFeedsAsync(int organisationId, string projectRemoteId = null)
        {
            var query = DataContext.Feeds.Where(x => x.OrganisationId.Equals(organisationId));

            if (!string.IsNullOrWhiteSpace(projectRemoteId))
            {
                query = query.Where(x => x.ProjectRemoteId.Equals(projectRemoteId));
            }

            return await query.ToListAsync();
        }

        public async Task<ArtifactFeed> FindAsync(int id)
        {
            return await DataContext.Feeds.FirstOrDefaultAsync(x => x.Id.Equals(id));
        }

        /// <summary>
        /// AddAsync uses this to allow one Url per organisation; the same Url may still be stored
        /// under another organisation.
        /// </summary>
        public async Task<ArtifactFeed> FindAsync(int organisationId, string url)
        {
            return await DataContext.Feeds.FirstOrDefaultAsync(x => x.OrganisationId.Equals(organisationId)
                                                                                       && x.Url.Equals(url));
        }

        public async Task AddAsync(ArtifactFeed feed)
        {
            var organisation = await _organisationRepository.FindAsync(feed.OrganisationId);
            var existing = await FindAsync(feed.OrganisationId, feed.Url);

            if (existing != null)
            {
                throw new Exception("A feed with the specified Url already exists for this organisation");
            }

            DataContext.Feeds.Add(feed);

            await DataContext.SaveChangesAsync();
        }

        /// <summary>
        /// Throws when the id is unknown, unlike the Find methods, which return null.
        /// </summary>
        public async Task DeleteAsync(int id)
        {
            var feed = await FindAsync(id);

            if (feed == null)
            {
                throw new Exception("The specified feed cannot be found");
            }

            DataContext.Feeds.Remove(feed);

            await DataContext.SaveChangesAsync();
        }

        public async Task<IEnumerable<AvailableFeed>> FindAvailableFeedsAsync(int organisationId)
        {
            return await DataContext.AvailableFeeds.Where(x => x.OrganisationId.Equals(organisationId)).ToListAsync();
        }

        public async Task<AvailableFeed> FindAvailableAsync(int id)
        {
            return await DataContext.AvailableFeeds.FirstOrDefaultAsync(x => x.Id.Equals(id));
        }
       
        /// <summary>
        /// A duplicate Url within the organisation returns silently instead of throwing.
        /// </summary>
        public async Task AddAsync(AvailableFeed feed)
        {
           var organisation = await _organisationRepository.FindAsync(feed.OrganisationId);

            // Matches on both Url and OrganisationId, in the same way FindAsync(int, string) does
            // for in-use feeds.
            var existing = await DataContext.AvailableFeeds.FirstOrDefaultAsync(x => x.Url.Equals(feed.Url) && x.OrganisationId.Equals(feed.OrganisationId));

            if (existing != null)
            {
                return;
            }

            DataContext.AvailableFeeds.Add(feed);

            await DataContext.SaveChangesAsync();
        }

        public async Task DeleteAvailableFeedAsync(int id)
        {
            var feed = await FindAvailableAsync(id);

            if (feed == null)
            {
                throw new Exception("The specified feed cannot be found");
            }

            DataContext.AvailableFeeds.Remove(feed);

            await DataContext.SaveChangesAsync();
        }

        /// <summary>
        /// Adds feeds one at a time, each with its own save. Feeds whose Url is already stored for
        /// their organisation are skipped, and no stored row is changed or removed.
        /// </summary>
        public async Task UpdateAvailableFeedAsync(IEnumerable<AvailableFeed> feeds)
        {
            

            foreach (var item in feeds)
            {
                await AddAsync(item);
            }
        }

        /// <summary>
        /// liveIds holds the RemoteIDs currently reported, and every available feed whose RemoteID
        /// is absent is removed. Example: with available A and B, in-use A and B, and liveIds {A},
        /// B is removed from both sets in one save. In-use feeds are checked only when at least one
        /// available feed is stale, so with available {A} and in-use {A, C}, C stays.
        /// </summary>
        public async Task CleanUpAvailableFeedsAsync(int organisationId, IEnumerable<string> liveIds)
        {
            var availableFeeds = await FindAvailableFeedsAsync(organisationId);
            // This is a deferred query over the loaded list. Any evaluates it, and RemoveRange
            // evaluates it again with the same result.
            var removedAvailable = availableFeeds.Where(x => !liveIds.Contains(x.RemoteID));

            if (removedAvailable.Any())
            {
                var feeds = await FindFeedsAsync(organisationId);
                var removedInUse = feeds.Where(x => !liveIds.Contains(x.RemoteID));
                DataContext.Feeds.RemoveRange(removedInUse);
            }

            DataContext.AvailableFeeds.RemoveRange(removedAvailable);

            await DataContext.SaveChangesAsync();
        }
    }
}
