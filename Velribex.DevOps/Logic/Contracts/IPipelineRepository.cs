using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Entities;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// The build and release pipelines of the projects.
/// </summary>
public interface IPipelineRepository : IDisposable
{
    Task<IEnumerable<ProjectPipeline>> FindAllPipelinesAsync(int organisationId);
    Task AddAsync(IEnumerable<ProjectPipeline> pipelines);
    Task CleanAsync(IProject project, IEnumerable<ProjectPipeline> pipelines);
}
