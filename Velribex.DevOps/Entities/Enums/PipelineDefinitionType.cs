/*
 * Numbered from 1, so zero, the default value, names no member.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum PipelineDefinitionType
    {
        Xaml = 1,
        Classic = 2,
        YmlPipeline = 3
    }
}
