// Replacement for Microsoft.TeamFoundation.Wiki.WebApi (not served by any registry): the wikis of
// an organisation.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Services.WebApi;

namespace Microsoft.TeamFoundation.Wiki.WebApi
{
    public enum WikiType
    {
        ProjectWiki,
        CodeWiki
    }

    /// <summary>
    /// The library's WikiV2 also has RepositoryId, MappedPath and Versions, which this class lacks.
    /// </summary>
    public class WikiV2
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid ProjectId { get; set; }
        public string RemoteUrl { get; set; }
        public string Url { get; set; }
        public WikiType Type { get; set; }
    }

    public class WikiHttpClient : VssHttpClientBase
    {
        public WikiHttpClient(VssConnection connection) : base(connection, "wiki")
        {
        }

        public Task<List<WikiV2>> GetAllWikisAsync() => GetListAsync<WikiV2>("_apis/wiki/wikis");
    }
}
