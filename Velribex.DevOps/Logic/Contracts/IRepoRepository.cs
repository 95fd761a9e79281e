/*
 * Contract for stored git repositories: a project's repositories, one repository by id, a batch
 * add-or-update, and a clean-up of an organisation's repositories against a list of live Guids.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Entities;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// The git repositories of the projects.
/// </summary>
public interface IRepoRepository : IDisposable
{
    Task<List<Repository>> FindReposAsync(int projectId);
    Task<Repository> FindRepoAsync(int id);
    Task AddUpdateReposAsync(IEnumerable<Repository> repos);
    Task CleanUpAsync(IOrganisation organisation, IEnumerable<Guid> liveIds);
}
