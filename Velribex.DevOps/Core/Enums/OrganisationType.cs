/*
 * The two kinds of organisation connection: the cloud service or an on-premises server.
 */
namespace Velribex.DevOps.Core.Enums
{
    public enum OrganisationType
    {
        AzureDevOps,
        DevOpsServer
    }
}
