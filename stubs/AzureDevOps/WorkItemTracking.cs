// Replacement for Microsoft.TeamFoundation.WorkItemTracking.WebApi (not served by any registry):
// work item types, work items with their relations, and attachment content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Services.WebApi;

namespace Microsoft.TeamFoundation.WorkItemTracking.WebApi.Models
{
    public class WorkItemType
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }
        public bool IsDisabled { get; set; }
        public string XmlForm { get; set; }
        public string Url { get; set; }
    }

    public class WorkItemRelation
    {
        public string Rel { get; set; }
        public string Url { get; set; }
        public Dictionary<string, object> Attributes { get; set; } = new Dictionary<string, object>();
    }

    public class WorkItem
    {
        public int? Id { get; set; }
        public IDictionary<string, object> Fields { get; set; } = new Dictionary<string, object>();
        public IList<WorkItemRelation> Relations { get; set; } = new List<WorkItemRelation>();
    }
}

namespace Microsoft.TeamFoundation.WorkItemTracking.WebApi
{
    using Microsoft.TeamFoundation.WorkItemTracking.WebApi.Models;

    public class WorkItemTrackingHttpClient : VssHttpClientBase
    {
        public WorkItemTrackingHttpClient(VssConnection connection) : base(connection, "wit")
        {
        }

        /// <summary>
        /// Unlike the library's client, whose calls also take an optional user state and a
        /// cancellation token, this stub's calls take neither, so a request here cannot be
        /// cancelled.
        /// </summary>
        public Task<List<WorkItemType>> GetWorkItemTypesAsync(Guid project) => GetListAsync<WorkItemType>($"{project}/_apis/wit/workitemtypes");

        /// <summary>
        /// The project's work items of the given types with their relations; changedSince keeps
        /// those changed after it, and closed ones come only when asked for.
        /// </summary>
        public Task<List<WorkItem>> GetWorkItemsAsync(Guid project, IEnumerable<string> types, DateTime? changedSince, bool includeClosed) =>
            GetListAsync<WorkItem>($"{project}/_apis/wit/workitems?types={Uri.EscapeDataString(string.Join(",", types))}&includeClosed={includeClosed}" +
                (changedSince.HasValue ? $"&changedSince={Uri.EscapeDataString(changedSince.Value.ToUniversalTime().ToString("o"))}" : string.Empty));

        public Task<Stream> GetAttachmentContentAsync(Guid id, string fileName, bool download) =>
            GetStreamAsync($"_apis/wit/attachments/{id}?fileName={Uri.EscapeDataString(fileName ?? string.Empty)}&download={download}");
    }
}
