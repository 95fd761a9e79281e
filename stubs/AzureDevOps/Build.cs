// Replacement for Microsoft.TeamFoundation.Build.WebApi and
// Microsoft.VisualStudio.Services.ReleaseManagement.WebApi (not served by any registry): the
// pipeline definition types of the Azure DevOps REST API that the program reads.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Services.WebApi;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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
        [JsonConverter(typeof(BuildProcessConverter))]
        public BuildProcess Process { get; set; }
    }

    /// <summary>
    /// A process of type 2 is a YAML pipeline, any other a designer (classic) one.
    /// </summary>
    internal class BuildProcessConverter : JsonConverter<BuildProcess>
    {
        public override BuildProcess ReadJson(JsonReader reader, Type objectType, BuildProcess existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var json = JObject.Load(reader);
            // Any type but 2 gives a plain BuildProcess here, whereas the library's converter
            // gives a DesignerProcess for type 1 and other subclasses for the other types.
            return (int?)json["type"] == 2 ? json.ToObject<YamlProcess>() : json.ToObject<BuildProcess>();
        }

        public override void WriteJson(JsonWriter writer, BuildProcess value, JsonSerializer serializer) => JToken.FromObject(value).WriteTo(writer);
    }

    public class BuildHttpClient : VssHttpClientBase
    {
        public BuildHttpClient(VssConnection connection) : base(connection, "build")
        {
        }

        public Task<List<BuildDefinition>> GetFullDefinitionsAsync(Guid project) => GetListAsync<BuildDefinition>($"{project}/_apis/build/definitions?includeAllProperties=true");
    }
}

namespace Microsoft.VisualStudio.Services.ReleaseManagement.WebApi
{
    public class ReleaseHttpClient : VssHttpClientBase
    {
        public ReleaseHttpClient(VssConnection connection) : base(connection, "release")
        {
        }

        public Task<List<ReleaseDefinition>> GetReleaseDefinitionsAsync(Guid project) => GetListAsync<ReleaseDefinition>($"{project}/_apis/release/definitions");
    }

    public class ReleaseDefinition
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
