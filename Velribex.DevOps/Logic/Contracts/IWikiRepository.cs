/*
 * Contract for stored wikis; WikiRepository implements it with an upsert keyed on project and
 * remote Id and a clean-up by organisation.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Entities;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// The wikis of the projects.
/// </summary>
public interface IWikiRepository : IDisposable
{
    Task<IEnumerable<ProjectWiki>> FindWikisAsync(int organisationId);
    Task AddAsync(IEnumerable<ProjectWiki> wikis);
    Task CleanAsync(IOrganisation organisation, IEnumerable<Guid> liveRemoteIds);
}
