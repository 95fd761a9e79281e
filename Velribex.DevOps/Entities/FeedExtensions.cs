/*
 * Turns feeds found in an organisation into NuGet ArtifactFeed records. ToNuGetFeeds converts the
 * feeds one by one through ToNugetFeed. ToNugetFeed copies each feed's identity fields and asks
 * GetNuGetUrl for the v3 index URL. GetNuGetUrl picks the host by organisation type: the cloud
 * package host for AzureDevOps, the organisation's own URL for DevOpsServer, and an exception for
 * any other type.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Entities.Enums;
using System;
using System.Collections.Generic;

namespace Velribex.DevOps.Entities
{
    public static class FeedExtensions
    {
        public static string GetNuGetUrl(this AvailableFeed feed, Organisation organisation)
        {

            switch (organisation.OrganisationType)
            {
                // Cloud feeds live on the separate package host, so only the organisation name
                // from the URL is reused.
                case OrganisationType.AzureDevOps:
                    var components = organisation.GetUrlComponents();
                    string protocol = "https://pkgs.dev.azure.com/";
                    string query = "/nuget/v3/index.json";
                    string proj = string.Empty;
                    // Project-scoped feeds add a "Project/" path segment; organisation-wide feeds
                    // have none.
                    if (!string.IsNullOrWhiteSpace(feed.ProjectName))
                    {
                        proj = feed.ProjectName + "/";
                    }

                    return $"{protocol}{components["name"]}/{proj}_packaging/{feed.Name}{query}";

                case OrganisationType.DevOpsServer:
                    // Self-hosted servers serve feeds under the organisation URL itself, without
                    // its trailing slash.
                    string url = organisation.Url.TrimEnd('/');
                    string serverQuery = "/nuget/v3/index.json";
                    string serverProject = string.Empty;
                    if (!string.IsNullOrWhiteSpace(feed.ProjectName))
                    {
                        serverProject = feed.ProjectName + "/";
                    }

                    // Example: a Url ending "/coll/", with no project and feed "Main", gives
                    // ".../coll/_packaging/Main/nuget/v3/index.json"; trimming first keeps a
                    // double slash from forming.
                    return $"{url}/{serverProject}_packaging/{feed.Name}{serverQuery}";
                default:
                    throw new Exception("Unexpected organistation type");
            }
        }

        /// <summary>
        /// IsProjectFeed uses the same whitespace test as the URL's project segment, so the flag
        /// and the URL always agree; OrganisationId is taken from the organisation, not the feed.
        /// </summary>
        public static ArtifactFeed ToNugetFeed(this AvailableFeed feed, Organisation organisation)
        {
            return new ArtifactFeed()
            {
                FeedType = ArtifactFeedType.Nuget,
                Url = feed.GetNuGetUrl(organisation),
                OrganisationId = organisation.Id,
                RemoteID = feed.RemoteID,
                Name = feed.Name,
                Description = feed.Description,
                ProjectName = feed.ProjectName,
                IsProjectFeed = !string.IsNullOrWhiteSpace(feed.ProjectName),
                ProjectRemoteId = feed.ProjectId

            };
        }

        /// <summary>
        /// Keeps the input order and returns an empty list for empty input; an organisation type
        /// that GetNuGetUrl rejects throws on the first feed, so no partial list comes back.
        /// </summary>
        public static List<ArtifactFeed> ToNuGetFeeds(this IEnumerable<AvailableFeed> feeds, Organisation organisation)
        {
            List<ArtifactFeed> results = new List<ArtifactFeed>();
            foreach (var item in feeds)
            {
                results.Add(item.ToNugetFeed(organisation));
            }
            return results;
        }
    }
}
