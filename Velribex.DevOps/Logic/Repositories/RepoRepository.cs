/*
 * Queries and upserts repository rows through the shared data context. Repositories are found by
 * project, by organisation through the Project navigation, or singly by Id or RemoteId.
 * AddUpdateRepoAsync inserts or updates by RemoteId, and the bulk overload saves once at the end.
 * The two CleanUpAsync overloads delete stored repositories, per project or per organisation,
 * whose RemoteId is missing from a list of live ids.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Logic.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velribex.DevOps.Logic.Repositories;

class RepoRepository : RepositoryBase, IRepoRepository
{
    private readonly IProjectsRepository _projectsRepository;
    public RepoRepository(IDataContextFactory datacontext, IProjectsRepository projectsRepository) : base(datacontext)
    {
        _projectsRepository = projectsRepository;
    }

    public async Task<List<Repository>> FindReposAsync(int projectId)
    {
        // Branches are loaded with each repository, so callers get them without a further query.
        return await DataContext.Repositories.Include(x=> x.Branches).Where(x => x.ProjectId.Equals(projectId)).ToListAsync();
    }

    public async Task<List<Repository>> FindOrganisationReposAsync(int organisationId, bool includeBranches = false)
    {
        if (includeBranches)
        {
            return await DataContext.Repositories
                                     .Include(x => x.Branches)
                                     .Where(x => x.Project.OrganisationId.Equals(organisationId))
                                     .ToListAsync();
        }

        return await DataContext.Repositories.Where(x => x.Project.OrganisationId.Equals(organisationId)).ToListAsync();
    }

    public async Task<Repository> FindRepoAsync(int id)
    {
        return await DataContext.Repositories.FirstOrDefaultAsync(x => x.Id.Equals(id));
    }

    public async Task<Repository> FindRepoAsync(Guid remoteId)
    {
        return await DataContext.Repositories.FirstOrDefaultAsync(x => x.RemoteId.Equals(remoteId));
    }

    /// <summary>
    /// Add or update repos in bulk 
    /// </summary>
    public async Task AddUpdateReposAsync(IEnumerable<Repository> repos)
    {
        foreach (var repo in repos)
        {
            // delaySave true defers writing until the single SaveChangesAsync after the loop.
            await AddUpdateRepoAsync(repo, true);
        }

        await DataContext.SaveChangesAsync();
    }

    public async Task AddUpdateRepoAsync(Repository repo, bool delaySave = false)
    {
        // check project first
        var prj = await _projectsRepository.FindProjectAsync(repo.ProjectId);
        // Matching is by RemoteId. When a row exists, the incoming repo receives its Id, so
        // callers can use it after the save.
        var dbRepo = await FindRepoAsync(repo.RemoteId);

        if (dbRepo == null)
        {
            // no existing 
            DataContext.Repositories.Attach(repo);
            DataContext.Repositories.Add(repo);
        }
        else
        {
            dbRepo.UpdateFrom(repo);
            DataContext.Repositories.Update(dbRepo);
            repo.Id = dbRepo.Id;
        }

        if (delaySave == false)
        {
            await DataContext.SaveChangesAsync();
        }
    }
                
    public async Task CleanUpAsync(int projectId, IEnumerable<Guid> liveIds)
    {
        // Rows are loaded and then filtered in memory. An empty liveIds removes every repository
        // of the project.
        var toDelete = (await FindReposAsync(projectId)).Where(x => !liveIds.Contains(x.RemoteId));
        DataContext.Repositories.RemoveRange(toDelete);
        await DataContext.SaveChangesAsync();
    }

    public async Task CleanUpAsync(IOrganisation organisation, IEnumerable<Guid> liveIds)
    {
        // Branches are not loaded here, unlike the per-project overload. An empty liveIds removes
        // all of the organisation's repositories.
        var toDelete = (await FindOrganisationReposAsync(organisationId: organisation.Id)).Where(x => !liveIds.Contains(x.RemoteId));
        DataContext.Repositories.RemoveRange(toDelete);
        await DataContext.SaveChangesAsync();
    }
}
