/*
 * Kinds of work item attachment: embedded, external, link or comment.
 */
namespace Velribex.DevOps.Core.Models.WorkItems
{
    public enum AgileItemAttachmentType
    {
        Embedded,
        External,
        Link,
        Comment
    }
}
