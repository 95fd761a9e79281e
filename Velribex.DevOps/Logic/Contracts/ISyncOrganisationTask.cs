using Velribex.DevOps.Core.Enums;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// Reads an organisation's structure from the remote into the database.
/// </summary>
public interface ISyncOrganisationTask : IDisposable
{
    Task<bool> HasPendingSync(ProductEdition edition);
    Task<Dictionary<int, List<string>>> UpdateAllAsync(ProductEdition edition);
    Task<List<string>> UpdateStructureAsync(int orgId, Action<string> statusUpdateHandler = null);
}
