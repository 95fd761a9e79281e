namespace Velribex.DevOps.Entities.Enums
{
    /// <summary>
    /// Describes the usage of a field
    /// </summary>
    public enum WorkItemFieldUsage
    {
        /// <summary>
        /// Explicit numbers fix the stored values; None is 0.
        /// </summary>
        None = 0,
        WorkItem = 1,
        WorkItemLink = 2,
        Tree = 3,
        WorkItemTypeExtension = 4
    }
}
