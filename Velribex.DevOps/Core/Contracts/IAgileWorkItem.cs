/*
 * Describes a work item by its id, creation date, attachment list and text fields such as title,
 * type, state and reason. It also has one method that takes a file name to update a local path.
 */
using Velribex.DevOps.Core.Models.WorkItems;
using System.Net.Mail;

namespace Velribex.DevOps.Core.Contracts
{
    public interface IAgileWorkItem
    {
        string Id { get; }
        DateTime CreatedDate { get; }
        List<AgileItemAttachment> Attachments { get; }
        string Title { get; }
        string Description { get; }
        string Type { get; }
        string Category { get; }
        string State { get; }
        string Reason { get; }



        void UpdateLocalPath(string filename);
    }

 
}
