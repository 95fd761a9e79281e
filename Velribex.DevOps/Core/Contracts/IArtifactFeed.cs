/*
 * Contract for an artifact feed: a fixed id and URL, plus a settable remote id, project name and
 * name.
 */
namespace Velribex.DevOps.Core.Contracts
{
    public  interface IArtifactFeed
    {
        int Id { get; }
        string Url { get; }

        string RemoteID { get; set; }

        string ProjectName { get; set; }
        string Name { get; set; }
    }
}
