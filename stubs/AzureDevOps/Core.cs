// Replacement for Microsoft.TeamFoundation.Core.WebApi (not served by any registry): the projects
// of an organisation.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Services.WebApi;

namespace Microsoft.TeamFoundation.Core.WebApi
{
    public enum ProjectState
    {
        New = 0,
        WellFormed = 1,
        Deleting = 2,
        CreatePending = 3,
        Deleted = 4
    }

    public class TeamProjectReference
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public ProjectState State { get; set; }
    }

    public class ProjectHttpClient : VssHttpClientBase
    {
        public ProjectHttpClient(VssConnection connection) : base(connection, "core")
        {
        }

        /// <summary>
        /// Unlike the library's GetProjects, this takes no state filter or paging arguments and
        /// returns a plain List.
        /// </summary>
        public Task<List<TeamProjectReference>> GetProjects() => GetListAsync<TeamProjectReference>("_apis/projects");
    }
}
