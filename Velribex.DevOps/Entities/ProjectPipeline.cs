using Velribex.DevOps.Entities.Enums;

using System;
using System.ComponentModel.DataAnnotations;

namespace Velribex.DevOps.Entities
{
    /// <summary>
    /// Build or release pipeline in a project
    /// </summary>
    public class ProjectPipeline : IUpdateableRecord
    {
        /// <summary>
        /// Unique Identifier of the record
        /// </summary>
        [Key]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
        public int ProjectId { get; set; }
        /// <summary>
        /// The owning Project
        /// </summary>
        public virtual Project Project { get; set; }
        /// <summary>
        /// An int here, unlike the Guid ids of projects, repos and wikis.
        /// </summary>
        public int RemoteId { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? LastUpdated { get; set; }
        /// <summary>
        /// If true this pipeline is a release defintion
        /// </summary>
        public bool IsReleasePipeline { get; set; }
        /// <summary>
        /// Only used when IsReleasePipeline is false.
        /// </summary>
        public PipelineDefinitionType BuildType { get; set; }
        public bool Exclude { get; set; }
        /// <summary>
        /// Creates a new Pipeline
        /// </summary>
        public ProjectPipeline()
        {
            DateCreated = DateTime.Now;
        }

        /// <summary>
        /// Label for display, not mapped to a column. For example Name "Api" gives "Api -
        /// (Release)" for a release, "Api - (Build Classic)" for Classic, and "Api - (Build Yaml)"
        /// for every other type.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (IsReleasePipeline) return $"{Name} - (Release)";

                // Any value other than Classic, Xaml included, is shown as a Yaml build.
                if (BuildType == PipelineDefinitionType.Classic)
                    return $"{Name} - (Build Classic)";
                else
                    return $"{Name} - (Build Yaml)";
            }

        }
    }
}
