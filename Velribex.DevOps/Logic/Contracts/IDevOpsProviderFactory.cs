using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Core.Enums;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// Builds the provider for an organisation.
/// </summary>
public interface IDevOpsProviderFactory : IDisposable
{
    IDevOpsProvider Build(IOrganisation organisation);
    IDevOpsProvider Build(string url, string pat, OrganisationType organisationType);
}
