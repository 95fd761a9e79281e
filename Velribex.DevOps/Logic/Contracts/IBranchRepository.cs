using Velribex.DevOps.Entities;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// The branches of the repositories.
/// </summary>
public interface IBranchRepository : IDisposable
{
    Task AddUpdateAsync(IEnumerable<Branch> branches);
    Task CleanUpAsync(int repositoryId, IEnumerable<string> liveBranches);
}
