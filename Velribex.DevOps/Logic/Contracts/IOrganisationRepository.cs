/*
 * Contract for stored organisations. The list queries and the counts take a ProductEdition, while
 * the lookups by id or by name and url do not. The name-and-url lookup also takes dontThrow and
 * withOutTracking flags. Add and update return an int, and separate calls stamp the sync time, the
 * backup time and the work item backup time of one organisation.
 */
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Entities;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// The organisations to back up, limited by the edition.
/// </summary>
public interface IOrganisationRepository : IDisposable
{
    Task<List<Organisation>> FindAsync(ProductEdition edition);
    Task<List<Organisation>> FindWithBackupsAsync();
    Task<List<Organisation>> FindPendingAsync(ProductEdition edition);
    Task<Organisation> FindAsync(int organisationId);
    Task<Organisation> FindAsync(string name, string url, bool dontThrow = false, bool withOutTracking = false);
    Task<int> AddAsync(Organisation organisation);
    Task<int> UpdateAsync(Organisation organisation);
    Task DeleteOrganisationAsync(int organisationId);
    Task UpdateSyncTimestamp(int organisationId);
    Task UpdateBackupTimeAsync(int organisationId);
    Task UpdateWorkItemBackupTimeAsync(int organisationId);
    Task<List<Organisation>> FindPendingSyncAsync(ProductEdition edition);
    Task<int> CountPendingSyncAsync(ProductEdition edition);
    Task<int> CountAvailableAsync(ProductEdition edition);
}
