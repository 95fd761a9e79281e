/*
 * Record of one project under an organisation, matched to the remote project by its Guid RemoteId.
 * It owns the project's repositories, work item types, wikis and pipelines, and carries the
 * creation and update dates.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Entities.Enums;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    /// <summary>
    /// An Azure Devops / Github project
    /// </summary>
    public class Project : IUpdateableRecord, IProject
    {
        /// <summary>
        /// Unique Identifier of the record
        /// </summary>
        [Key]
        public int Id { get; set; }

        public String Name { get; set; }

        /// <summary>
        /// RemoteState is a ProjectState, so its negative members Unchanged and All can also be
        /// stored here.
        /// </summary>
        public ProjectState RemoteState { get; set; }
        public Guid RemoteId { get; set; }

        /// <summary>
        /// Id field for organisation 
        /// </summary>
        public int OrganisationId { get; set; }
        /// <summary>
        /// The owning organisation
        /// </summary>
        public virtual Organisation Organisation { get; set; }

        public virtual List<Repository> Repositories { get; set; }

        public virtual List<WorkItemType> WorkItemTypes { get; set; }

        public virtual List<ProjectWiki> Wikis { get; set; }

        public virtual List<ProjectPipeline> Pipelines { get; set; }

        /// <summary>
        /// Exclude is a per-project flag; repositories, wikis, pipelines and work item types each
        /// carry their own Exclude as well.
        /// </summary>
        public bool Exclude { get; set; }
        public DateTime? LastUpdated { get; set; }
        public DateTime DateCreated { get; set; }

        public string Url { get; set; }

        public string? Description { get; set; }

        public string? Abbreviation { get; set; }

        /// <summary>
        /// Creates a new Project
        /// </summary>
        public Project()
        {
            DateCreated = DateTime.Now;
            // All four child lists start empty rather than null after construction.
            Repositories = new List<Repository>();
            WorkItemTypes = new List<WorkItemType>();
            Wikis = new List<ProjectWiki>();
            Pipelines = new List<ProjectPipeline>();
        }
    }
}
