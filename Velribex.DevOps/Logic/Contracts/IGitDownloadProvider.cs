using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Entities.Enums;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// Clones and checks out repositories for the git backup mode.
/// </summary>
public interface IGitDownloadProvider : IDisposable
{
    Task CheckoutGitRepoBranchesAsync(IRepository repo, IBranch branch, string outputLocation, GitBranchMode branchMode, string personalAccessToken, string username, string emailAddress, CancellationToken cancellationToken = default);
}
