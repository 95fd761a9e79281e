using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velribex.DevOps.Entities
{
    /// <summary>
    /// Common key and audit dates shared by almost every entity.
    /// </summary>
    public interface IUpdateableRecord
    {
        int Id { get; set; }

        /// <summary>
        /// Date this recrod was originally created
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        DateTime DateCreated { get; set; }

        /// <summary>
        /// Date the record was last updated
        /// </summary>
        DateTime? LastUpdated { get; set; }
    }
}
