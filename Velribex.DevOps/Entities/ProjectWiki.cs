using Velribex.DevOps.Entities.Enums;

using System;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    /// <summary>
    /// A project wiki or a code wiki, as given by Type.
    /// </summary>
    public class ProjectWiki : IUpdateableRecord
    {
        /// <summary>
        /// Unique Identifier of the record
        /// </summary>
        [Key]
        public int Id { get; set; }

        public Guid RemoteId { get; set; }

        public string Name { get; set; }
        public int ProjectId { get; set; }
        /// <summary>
        /// The owning Project
        /// </summary>
        public virtual Project Project { get; set; }

        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }
        public string Url { get; set; }
        public WikiType Type { get; set; }
 
        /// <summary>
        /// When true the wiki is skipped by backups.
        /// </summary>
        public bool Exclude { get; set; }

        /// <summary>
        /// Creates a new Wiki
        /// </summary>
        public ProjectWiki()
        {
            DateCreated = DateTime.Now;
        }
    }
}
