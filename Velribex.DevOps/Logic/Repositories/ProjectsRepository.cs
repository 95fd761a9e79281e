/*
 * Reads and upserts an organisation's projects through the shared data context, applying edition
 * limits when listing. FindProjectsAsync caps the number of projects per edition. Through
 * UpdateRepos and UpdateRepoVisibility it also marks surplus repositories as excluded and sorts
 * each project's repositories by name. AddUpdateProjectAsync matches incoming projects to stored
 * ones by RemoteId and inserts, updates or removes them according to the remote state.
 * CleanupProjectsAsync deletes projects whose RemoteId is absent from a given list.
 */
using Velribex.Common.Activation.BrineRel;
using Velribex.DevOps.Core;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Logic.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velribex.DevOps.Logic.Repositories;

class ProjectsRepository : RepositoryBase, IProjectsRepository
{
    private readonly IOrganisationRepository _organisationRepository;

    public ProjectsRepository(IDataContextFactory datacontext, IOrganisationRepository organisationRepository) : base(datacontext)
    {
        _organisationRepository = organisationRepository;

    }

    public async Task<List<Project>> FindProjectsAsync(int organisationId, ProductEdition edition)
    {
        var query = DataContext.Projects
                    .Include(x => x.Repositories)
                    .Include(x => x.WorkItemTypes)
                    .Where(x => x.OrganisationId.Equals(organisationId));

        // Free, Standard and Professional cap the result with Take at their project limit, and
        // Enterprise is uncapped. Any other edition, Invalid included, returns an empty list
        // without querying.
        switch (edition)
        {
            case ProductEdition.Free:
                query = query.Take(Contants.FreeProjectLimit);
                break;
            case ProductEdition.Standard:
                query = query.Take(Contants.StandardProjectLimit);
                break;
            case ProductEdition.Professional:
                query = query.Take(Contants.ProfessionalProjectLimit);
                break;
            case ProductEdition.Enterprise:
                // UpdateRepos enumerates the query itself, so it runs before ToListAsync does. The
                // Exclude flags it sets are not saved by this method.
                UpdateRepos(query, edition);
                return await query.ToListAsync();
            default:
                return new List<Project>();
        }

        UpdateRepos(query, edition);

        return await query.ToListAsync();
    }

    public async Task<Project> FindProjectAsync(int id)
    {
        return await DataContext.Projects.FirstOrDefaultAsync(x => x.Id.Equals(id));
    }

    public async Task<Project> FindProjectAsync(Guid remoteId)
    {
        return await DataContext.Projects.FirstOrDefaultAsync(x=> x.RemoteId.Equals(remoteId));
    }

    /// <summary>
    /// Add or updated a collection of projects
    /// </summary>
    public async Task AddUpdateProjectAsync(IEnumerable<Project> projects)
    {
        // Each project goes through the single overload with delaySave true, so every change is
        // written by the one SaveChangesAsync below.
        foreach(var project in projects)
        {
            await AddUpdateProjectAsync(project, true);
        }

        await DataContext.SaveChangesAsync();
    }

    public async Task AddUpdateProjectAsync(Project project, bool delaySave = false)
    {
        var org = await _organisationRepository.FindAsync(project.OrganisationId);
        // Matching is by RemoteId, not Id, so the incoming project's own Id plays no part in
        // finding the row.
        var prj = await FindProjectAsync(project.RemoteId);
        if(prj == null)
        {
            // A Deleted or Deleting project with no stored row is ignored. When a stored row
            // exists, that row is removed in the branch below.
            if (project.RemoteState == ProjectState.Deleted || project.RemoteState == ProjectState.Deleting)
            {
                return;
            }
            // no existing project
            DataContext.Projects.Attach(project);
            DataContext.Projects.Add(project);
        }
        else
        {
            if (project.RemoteState == ProjectState.Deleted || project.RemoteState == ProjectState.Deleting)
            {
                DataContext.Projects.Remove(prj);
            }
            else
            {
                prj.UpdateFrom(project);
                DataContext.Projects.Update(prj);
            }

            // The stored Id is copied back to the incoming object in both the update and remove
            // cases.
            project.Id = prj.Id;
        }

        if (delaySave == false)
        {
            await DataContext.SaveChangesAsync();
        }        
    }

    public async Task CleanupProjectsAsync(int organisationId, IEnumerable<Guid> projectIds)
    {
        // Projects are loaded and then filtered in memory. An empty projectIds removes every
        // project of the organisation.
        var toClean = (await DataContext.Projects.Where(x => x.OrganisationId.Equals(organisationId)).ToListAsync()).Where(x => !projectIds.Contains(x.RemoteId));
        DataContext.Projects.RemoveRange(toClean);
        await DataContext.SaveChangesAsync();
    }


    private void UpdateRepos(IEnumerable<Project> projects, ProductEdition licenceEdition)
    {
        if (!projects.Any()) return;

        foreach (var project in projects)
        {
            // Visibility limits are applied before sorting, so which repositories get excluded
            // depends on the order they were loaded in, not on their names.
            if (!project.Repositories.Any()) continue;

            UpdateRepoVisibility(project.Repositories, licenceEdition);
            project.Repositories = project.Repositories.OrderBy(x => x.Name).ToList();
        }        
    }

    private void UpdateRepoVisibility(IEnumerable<Repository> repos, ProductEdition licenceEdition)
    {
        // Unlisted editions, including Invalid, fall back to the free repository limit. Enterprise
        // returns without touching any flag.
        int allowed = Contants.FreeRepoLimit;

        switch (licenceEdition)
        {
            case ProductEdition.Enterprise:
                return;
            case ProductEdition.Standard:
                allowed = Contants.StandardRepoLimit;
                break;
            case ProductEdition.Professional:
                allowed = Contants.ProfessionalRepoLimit;
                break;
            case ProductEdition.Free:
                allowed = Contants.FreeRepoLimit;
                break;
            case ProductEdition.Invalid:
                break;
            default:
                break;
        }

        var included = repos.Where(x => x.Exclude.Equals(false));

        // Already excluded repositories do not count. Example: with allowed 5 and 8 included,
        // excludeTotal is 3, so the first 3 in enumeration order are excluded. With exactly 5
        // included, nothing changes.
        if (included.Count() < allowed) return;

        // We have more repos than allowed, so we need to exclude some

        var excludeTotal = included.Count() - allowed;

        if (excludeTotal > 0)
        {
            var toExclude = included.Take(excludeTotal);
            if (toExclude.Any())
            {
                foreach (var repo in toExclude)
                {
                    // Exclude is only ever set to true here, never cleared.
                    repo.Exclude = true;
                }
            }
        }
    }
}
