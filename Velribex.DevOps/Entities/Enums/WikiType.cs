/*
 * Wiki kinds: a project wiki or a code wiki.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum WikiType
    {
        Project,
        Code
    }
}
