// Replacement for WR.AzureDevOps.Services.Client.Models (not served by any registry): the
// packages of an Azure Artifacts feed, as its REST API lists them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Services.WebApi;
using WR.AzureDevOps.Services.Client.Models;

namespace WR.AzureDevOps.Services.Client
{
    public class FeedHttpClient : VssHttpClientBase
    {
        public FeedHttpClient(VssConnection connection) : base(connection, "packaging")
        {
        }

        public Task<List<Feed>> GetFeedsAsync() => GetListAsync<Feed>("_apis/packaging/feeds");

        public Task<List<Package>> GetPackagesAsync(string feedId) => GetListAsync<Package>($"_apis/packaging/feeds/{feedId}/packages?includeAllVersions=true");

        /// <summary>
        /// Reads the feed's NuGet v3 service index at its URL.
        /// </summary>
        public Task<T> GetServiceIndexAsync<T>(string indexUrl) => GetAsync<T>(indexUrl);

        public Task<System.IO.Stream> GetPackageContentAsync(string packageUrl) => GetStreamAsync(packageUrl);
    }
}

namespace WR.AzureDevOps.Services.Client.Models
{
    public class FeedProject
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class Feed
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public FeedProject Project { get; set; }
    }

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
