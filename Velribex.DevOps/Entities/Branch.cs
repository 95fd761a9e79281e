/*
 * Live record of a branch or tag in a repository, holding its current commit id and optional url
 * alongside the creation and update dates.
 */
using Velribex.DevOps.Core.Contracts;

using System;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    public class Branch : IUpdateableRecord, IBranch
    {
        /// <summary>
        /// Unique Identifier of the record
        /// </summary>
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public int RepositoryId { get; set; }
        public virtual Repository Repository { get; set; }
        /// <summary>
        /// The constructor sets no default for CurrentCommitId, unlike BackupRepoBranch, which
        /// starts its CommitId as an empty string.
        /// </summary>
        public string CurrentCommitId { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }
        public bool IsTag { get; set; }
        public string? Url { get; set; }
        /// <summary>
        /// Creates a new Branch
        /// </summary>
        public Branch()
        {
            DateCreated = DateTime.Now;
        }

    }
}
