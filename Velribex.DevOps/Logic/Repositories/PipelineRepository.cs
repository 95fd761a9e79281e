/*
 * Keeps a project's stored pipelines in step with a list that callers supply. AddAsync upserts
 * each pipeline, keyed by project, remote id, build type and release flag: it renames an existing
 * row or adds a new one. The list overload defers saving to a single SaveChangesAsync at the end.
 * CleanAsync deletes stored pipelines that no longer appear in the supplied list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Logic.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velribex.DevOps.Logic.Repositories
{
    public class PipelineRepository : RepositoryBase, IPipelineRepository
    {
        private readonly IProjectsRepository _projectsRepository;

        public PipelineRepository(IDataContextFactory dataContextFactory, IProjectsRepository projectsRepository) : base(dataContextFactory)
        {
            _projectsRepository = projectsRepository;
        }

        public async Task<ProjectPipeline> FindAsync(int pipelineId)
        {
            return await DataContext.Pipelines.FirstOrDefaultAsync(x => x.Id.Equals(pipelineId));
        }

        public async Task<ProjectPipeline> FindAsync(int projectId, int remoteId, PipelineDefinitionType type, bool isRelease)
        {
            return await DataContext.Pipelines.FirstOrDefaultAsync(x => x.ProjectId.Equals(projectId) && x.RemoteId.Equals(remoteId) && x.BuildType.Equals(type) && x.IsReleasePipeline.Equals(isRelease));
        }

        public async Task<IEnumerable<ProjectPipeline>> FindAllPipelinesAsync(int organisationId)
        {
            return await DataContext.Pipelines.Where(x => x.Project.OrganisationId.Equals(organisationId)).ToListAsync();
        }

        public async Task<IEnumerable<ProjectPipeline>> FindPipelinesAsync(int projectId)
        {
            return await DataContext.Pipelines.Where(x => x.ProjectId.Equals(projectId)).ToListAsync();
        }

        public async Task AddAsync(IEnumerable<ProjectPipeline> pipelines)
        {
            // Inside a batch, the lookup in AddAsync queries the database and does not see the
            // pending adds, so two items with the same key in one batch are both added.
            foreach (var pipeline in pipelines)
                await AddAsync(pipeline, delaySave: true);

            await DataContext.SaveChangesAsync();
        }

        public async Task AddAsync(ProjectPipeline pipeline, bool delaySave = false)
        {
            var project = await _projectsRepository.FindProjectAsync(pipeline.ProjectId);
            var existing = await FindAsync(pipeline.ProjectId, pipeline.RemoteId, pipeline.BuildType, pipeline.IsReleasePipeline);

            // Only Name is copied onto an existing row; other fields of the incoming pipeline are
            // not stored.
            if (existing != null)
            {
                existing.Name = pipeline.Name;
                DataContext.Pipelines.Update(existing);
            }
            else
            {
                // The new pipeline ends up in the Added state and is inserted on the next save.
                DataContext.Pipelines.Attach(pipeline);
                DataContext.Pipelines.Add(pipeline);
            }

            if (!delaySave)
                await DataContext.SaveChangesAsync();
        }

        public async Task CleanAsync(IProject project, IEnumerable<ProjectPipeline> pipelines)
        {
            var dbItems = await FindPipelinesAsync(project.Id);
            var toDelete = new List<ProjectPipeline>();

            // A stored pipeline is kept if any supplied pipeline has the same RemoteId and
            // BuildType; IsReleasePipeline is not compared. An empty list deletes every pipeline
            // of the project.
            foreach (var pipeline in dbItems)
                if (pipelines.FirstOrDefault(x => x.RemoteId.Equals(pipeline.RemoteId) && x.BuildType.Equals(pipeline.BuildType)) == null)
                    toDelete.Add(pipeline);

            // Saves only when there is something to delete.
            if (toDelete.Any())
            {
                DataContext.Pipelines.RemoveRange(toDelete);
                await DataContext.SaveChangesAsync();
            }
        }
    }
}
