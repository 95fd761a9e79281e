using Velribex.DevOps.Entities;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// The work item types of the projects.
/// </summary>
public interface IWorkItemRespository : IDisposable
{
    Task<IEnumerable<WorkItemType>> FindWorkItemTypesAsync(int projectId);
    Task AddUpdateAsync(IEnumerable<WorkItemType> workItemTypes);
    Task CleanUpAsync(int projectId, IEnumerable<string> liveNames);
}
