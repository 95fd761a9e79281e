/*
 * Checks a DevOps connection before it is saved. It rejects a blank URL and, for Azure DevOps, any
 * URL outside dev.azure.com, then builds a provider and lists projects. Any failure, including
 * errors from that call, is thrown to the caller.
 */
using Velribex.DevOps.Core.Enums;
using System;
using System.Threading.Tasks;

namespace Velribex.DevOps.Logic.Contracts;

public static class IDevOpsProviderExtensions
{
    public static async Task TestConnectionAsync(this IDevOpsProviderFactory factory, OrganisationType connectionType, string url, string personalAccessToken)
    {
        if (String.IsNullOrWhiteSpace(url))
        {
            throw new Exception("You must enter a URL");
        }

        if (connectionType == OrganisationType.AzureDevOps)
        {
            if (!url.StartsWith("https://dev.azure.com/", StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("You must use a https://dev.azure.com/ based URL");
            }
        }

        // The provider is disposed even when FindProjectsAsync throws.
        using (var devHelper = factory.Build(url, personalAccessToken, connectionType))
        {
            await devHelper.FindProjectsAsync();
        }
    }
}
