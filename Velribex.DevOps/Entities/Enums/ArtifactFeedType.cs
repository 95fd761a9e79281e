/*
 * Kinds of artifact feed; Nuget is the only member.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum ArtifactFeedType
    {
        Nuget,
    }
}
