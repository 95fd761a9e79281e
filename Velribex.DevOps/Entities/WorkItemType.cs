using Velribex.DevOps.Core.Contracts;

using System;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    /// <summary>
    /// A work item type of a project, optionally with its XML form.
    /// </summary>
    public class WorkItemType : IUpdateableRecord, IWorkItemType
    {
        /// <summary>
        /// Unique Identifier of the record
        /// </summary>
        [Key]
        public int Id { get; set; }
        public int ProjectId { get; set; }
        /// <summary>
        /// The owning project
        /// </summary>
        public virtual Project Project { get; set; }
        public string Name { get; set; }

        public string Description { get; set; }
        public string Color { get; set; }
        public bool IsDisabled { get; set; }
        /// <summary>
        /// Date the work item type record was created
        /// </summary>
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// Date the work item type was last updated
        /// </summary>
        public DateTime? LastUpdated { get; set; }
        /// <summary>
        /// When true, items of this type are skipped by backups.
        /// </summary>
        public bool Exclude { get; set; }
        /// <summary>
        /// Nullable because the form is only present when it has been fetched.
        /// </summary>
        public string? XmlForm { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Creates a new Work Item Type
        /// </summary>
        public WorkItemType()
        {
            DateCreated = DateTime.Now;
        }
    }
}
