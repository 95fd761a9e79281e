/*
 * Record of an artifact feed that belongs to an organisation. It holds the feed type, name, url,
 * description and remote identifier, plus an optional project link and the creation and update
 * dates.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Entities.Enums;

using System;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    public class ArtifactFeed : IUpdateableRecord, IArtifactFeed
    {
        /// <summary>
        /// Unique Identifier of the record
        /// </summary> 
        [Key]
        public int Id { get; set; }
        public int OrganisationId { get; set; }
        public virtual Organisation Organisation { get; set; }
        public ArtifactFeedType FeedType { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string Description { get; set; }
        public bool IsProjectFeed { get; set; }
        /// <summary>
        /// ProjectRemoteId and ProjectName are nullable, so a feed with no project leaves them
        /// null; IsProjectFeed holds the flag separately.
        /// </summary>
        public string? ProjectRemoteId { get; set; }
        public string? ProjectName { get; set; }
        public string RemoteID { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }
        public ArtifactFeed()
        {
            // Creation date is local time taken when the object is built; any later assignment
            // replaces it.
            DateCreated = DateTime.Now;
        }

    }
}
