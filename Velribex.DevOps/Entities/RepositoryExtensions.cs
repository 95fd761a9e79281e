/*
 * Copies Name, DefaultBranchName, Url and WebUrl from source onto target, and leaves ProjectId,
 * RemoteId and other properties unchanged.
 */
namespace Velribex.DevOps.Entities
{
    public static  class RepositoryExtensions 
    {
        public static void UpdateFrom(this Repository target, Repository source)
        {
            target.Name = source.Name;
            target.DefaultBranchName = source.DefaultBranchName;
            target.Url = source.Url;
            target.WebUrl = source.WebUrl;
        }
    }
}
