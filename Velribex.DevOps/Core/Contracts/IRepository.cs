/*
 * Repository contract with a local id, a remote GUID, a name, the default branch reference, and
 * Url and WebUrl strings.
 */
namespace Velribex.DevOps.Core.Contracts
{
    public interface IRepository
    {
        int Id { get; }
        string Name { get; }
        Guid RemoteId { get; }
        string DefaultBranchName { get; }

        string Url { get; }

        string WebUrl { get; }
    }
}
