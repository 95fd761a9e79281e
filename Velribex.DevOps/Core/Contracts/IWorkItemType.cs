/*
 * Work item type contract with an id, a name and an XML form string.
 */
namespace Velribex.DevOps.Core.Contracts
{
    public  interface IWorkItemType
    {
        int Id { get; }
        string Name { get; }

        string XmlForm { get; }
    }
}
