/*
 * Record of a feed listed for an organisation, tied to it through OrganisationId, with its project
 * fields held as plain non-nullable strings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    public class AvailableFeed : IUpdateableRecord
    {
        /// <summary>
        /// Unique Identifier of the record
        /// </summary> 
        [Key]
        public int Id { get; set; }
        public int OrganisationId { get; set; }
        public virtual Organisation Organisation { get; set; }
        public string ProjectId { get; set; }
        public string ProjectName { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string RemoteID { get; set; }
        public string Description { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }
        public AvailableFeed()
        {
            // Stamps local time when the object is built; a later assignment overwrites it.
            DateCreated = DateTime.Now;
        }
    }
}
