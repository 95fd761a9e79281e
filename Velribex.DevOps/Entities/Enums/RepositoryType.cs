/*
 * Repository kinds: Git or Tfvc.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum RepositoryType
    {
        Git,
        Tfvc
    }
}
