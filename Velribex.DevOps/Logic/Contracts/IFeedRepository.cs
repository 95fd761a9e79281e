using Velribex.DevOps.Entities;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// The artifact feeds chosen for backup and those the organisation offers.
/// </summary>
public interface IFeedRepository : IDisposable
{
    Task<IEnumerable<ArtifactFeed>> FindFeedsAsync(int organisationId, string projectRemoteId = null);
    Task AddAsync(ArtifactFeed feed);
    Task DeleteAsync(int id);
    Task<IEnumerable<AvailableFeed>> FindAvailableFeedsAsync(int organisationId);
    Task UpdateAvailableFeedAsync(IEnumerable<AvailableFeed> feeds);
    Task CleanUpAvailableFeedsAsync(int organisationId, IEnumerable<string> liveIds);
}
