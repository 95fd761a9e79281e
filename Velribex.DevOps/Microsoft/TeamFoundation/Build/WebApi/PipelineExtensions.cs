/*
 * Maps build and release definitions fetched from the server into local ProjectPipeline records
 * for one project. Each single-item ToLocal copies the name, takes ProjectId from the local
 * project and RemoteId from the remote item, then sets the pipeline type. The list overloads call
 * these for each item in order. Only a full BuildDefinition exposes its Process, so only that
 * overload can tell YAML pipelines from classic ones.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Entities;
using System.Collections.Generic;

namespace Microsoft.TeamFoundation.Build.WebApi
{
    public static class PipelineExtensions
    {
        /// <summary>
        /// A reference carries no process, so its type comes only from the remote Type value, and
        /// no Description is copied.
        /// </summary>
        public static ProjectPipeline ToLocal(this BuildDefinitionReference item, IProject project)
        {
            var write = new ProjectPipeline();
            write.Name = item.Name;
            write.ProjectId = project.Id;
            write.RemoteId = item.Id;
            // The cast converts by underlying numeric value, so it relies on the local enum
            // numbering matching the remote definition type values.
            write.BuildType = (Velribex.DevOps.Entities.Enums.PipelineDefinitionType)item.Type;
            return write;
        }

        /// <summary>
        /// Unlike the reference overload, this one reads the full definition's Process to tell YAML
        /// pipelines apart from classic ones.
        /// </summary>
        public static ProjectPipeline ToLocal(this BuildDefinition item, IProject project)
        {
            var write = new ProjectPipeline();
            write.Name = item.Name;
            write.ProjectId = project.Id;
            write.RemoteId = item.Id;
            write.BuildType = (Velribex.DevOps.Entities.Enums.PipelineDefinitionType)item.Type;

            // This replaces whatever the cast above gave: a YamlProcess yields YmlPipeline, and
            // any other process, including a null one, yields Classic.
            if (item.Process is YamlProcess)
            {
                write.BuildType = Velribex.DevOps.Entities.Enums.PipelineDefinitionType.YmlPipeline;
            }
            else
            {
                write.BuildType = Velribex.DevOps.Entities.Enums.PipelineDefinitionType.Classic;
            }


            return write;
        }

        /// <summary>
        /// Release definitions carry no process type, so they are always recorded as Classic
        /// with IsReleasePipeline set to mark them apart.
        /// </summary>
        public static ProjectPipeline ToLocal(this Microsoft.VisualStudio.Services.ReleaseManagement.WebApi.ReleaseDefinition item, IProject project)
        {
            var write = new ProjectPipeline();
            write.Name = item.Name;
            write.ProjectId = project.Id;
            write.RemoteId = item.Id;
            // Only the release overload copies Description; the build overloads leave it unset.
            write.Description = item.Description;
            write.IsReleasePipeline = true;
            write.BuildType = Velribex.DevOps.Entities.Enums.PipelineDefinitionType.Classic;

            return write;
        }


        /// <summary>
        /// Returns an empty list for an empty input; every pipeline gets the same local project id.
        /// </summary>
        public static List<ProjectPipeline> ToLocal(this IEnumerable<BuildDefinition> targets, IProject project)
        {
            List<ProjectPipeline> results = new List<ProjectPipeline>();
            foreach (BuildDefinition item in targets)
            {              
                results.Add(item.ToLocal(project));
            }
            return results;
        }

        /// <summary>
        /// Returns an empty list for empty input; each reference gets its type from the numeric
        /// cast alone.
        /// </summary>
        public static List<ProjectPipeline> ToLocal(this IEnumerable<BuildDefinitionReference> targets, IProject project)
        {
            List<ProjectPipeline> results = new List<ProjectPipeline>();
            foreach (BuildDefinitionReference item in targets)
            {
                results.Add(item.ToLocal(project));
            }
            return results;
        }

        /// <summary>
        /// Every result is marked IsReleasePipeline and Classic, whatever the release definition
        /// holds.
        /// </summary>
        public static List<ProjectPipeline> ToLocal(this IEnumerable<Microsoft.VisualStudio.Services.ReleaseManagement.WebApi.ReleaseDefinition> targets, IProject project)
        {
            List<ProjectPipeline> results = new List<ProjectPipeline>();
            foreach (var item in targets)
            {              
                results.Add(item.ToLocal(project));
            }
            return results;
        }

    }
}
