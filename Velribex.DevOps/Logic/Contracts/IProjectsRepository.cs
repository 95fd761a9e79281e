/*
 * Contract for stored projects: an organisation's projects for an edition, one project by id, a
 * batch add-or-update, and a clean-up of an organisation's projects against a list of Guids.
 */
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Entities;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// The projects of the organisations.
/// </summary>
public interface IProjectsRepository : IDisposable
{
    Task<List<Project>> FindProjectsAsync(int organisationId, ProductEdition edition);
    Task<Project> FindProjectAsync(int id);
    Task AddUpdateProjectAsync(IEnumerable<Project> projects);
    Task CleanupProjectsAsync(int organisationId, IEnumerable<Guid> projectIds);
}
