// Replacement for WR.AzureDevOps.Services.Client.Models (not served by any registry): the
// packages of an Azure Artifacts feed, as its REST API lists them.
using System.Collections.Generic;

namespace WR.AzureDevOps.Services.Client.Models
{
    public class PackageVersion
    {
        public string Id { get; set; }
        public string Version { get; set; }
    }

    public class Package
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ProtocolType { get; set; }
        public List<PackageVersion> Versions { get; set; } = new List<PackageVersion>();
    }
}
