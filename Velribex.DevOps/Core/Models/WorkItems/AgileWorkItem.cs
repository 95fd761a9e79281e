using Velribex.DevOps.Core.Contracts;

namespace Velribex.DevOps.Core.Models.WorkItems
{
    /// <summary>
    /// A work item as read from the remote, written to the backup as JSON.
    /// </summary>
    public class AgileWorkItem : IAgileWorkItem
    {
        public string Id { get; set; }
        public DateTime CreatedDate { get; set; }
        public List<AgileItemAttachment> Attachments { get; set; } = new List<AgileItemAttachment>();
        public string Title { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string Category { get; set; }
        public string State { get; set; }
        public string Reason { get; set; }

        /// <summary>
        /// Names each attachment's file after the work item's output file name.
        /// </summary>
        public void UpdateLocalPath(string filename)
        {
            foreach (var attachment in Attachments)
            {
                attachment.LocalisedPath = $"{filename}_{attachment.FileName}";
            }
        }
    }
}
