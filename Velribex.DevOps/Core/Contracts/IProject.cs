/*
 * Project contract with a local id, a remote GUID and a name.
 */
namespace Velribex.DevOps.Core.Contracts
{
    public  interface IProject
    {
        int Id { get; }
        Guid RemoteId { get; }
        string Name { get; }

    }
}
