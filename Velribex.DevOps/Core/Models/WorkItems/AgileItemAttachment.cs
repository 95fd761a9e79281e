namespace Velribex.DevOps.Core.Models.WorkItems
{
    /// <summary>
    /// A file attached to a work item; LocalisedPath is relative to the work item's backup folder.
    /// </summary>
    public class AgileItemAttachment
    {
        public string RemoteId { get; set; }
        public string FileName { get; set; }
        public string LocalisedPath { get; set; }
        public AgileItemAttachmentType Type { get; set; }
    }
}
