using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Entities.Enums;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    /// <summary>
    /// A repository of a project, with its branches and tags.
    /// </summary>
    public class Repository : IUpdateableRecord, IRepository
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
        public Guid RemoteId { get; set; }
        public string Name { get; set; }
        public RepositoryType Type { get; set; }
        /// <summary>
        /// Kept only for the stored column; backup dates now live on the per-branch records.
        /// </summary>
        [Obsolete("Use Branch backup")]
        public DateTime? LastBackedup { get; set; }
        public virtual List<Branch> Branches { get; set; }

        /// <summary>
        /// When true the repository is skipped by backups.
        /// </summary>
        public bool Exclude { get; set; }
        /// <summary>
        /// Date the repo record was created
        /// </summary>
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// Date the repo was last updated
        /// </summary>
        public DateTime? LastUpdated { get; set; }
        public string DefaultBranchName { get; set; }

        public string Url { get; set; }
        public string WebUrl { get; set; }

        /// <summary>
        /// Creates a new Repo
        /// </summary>
        public Repository()
        {
            DateCreated = DateTime.Now;
            // Starts empty so branches can be added during sync.
            Branches = new List<Branch>();
        }
    }
}
