// Replacement for Microsoft.TeamFoundation.Build.WebApi and
// Microsoft.VisualStudio.Services.ReleaseManagement.WebApi (not served by any registry): the
// pipeline definition types of the Azure DevOps REST API that the program reads.
namespace Microsoft.TeamFoundation.Build.WebApi
{
    public enum DefinitionType
    {
        Xaml = 1,
        Build = 2
    }

    public class BuildProcess
    {
        public int Type { get; set; }
    }

    public class YamlProcess : BuildProcess
    {
        public string YamlFilename { get; set; }
    }

    public class BuildDefinitionReference
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DefinitionType Type { get; set; }
    }

    public class BuildDefinition : BuildDefinitionReference
    {
        public BuildProcess Process { get; set; }
    }
}

namespace Microsoft.VisualStudio.Services.ReleaseManagement.WebApi
{
    public class ReleaseDefinition
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
