using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Logic.Contracts;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velribex.DevOps.Logic.Repositories
{
    internal class WorkItemRepository : RepositoryBase, IWorkItemRespository
    {
        public WorkItemRepository(IDataContextFactory datacontext) : base(datacontext)
        {
        }

        /// <summary>
        /// The project's work item types that are not excluded from backup.
        /// </summary>
        public async Task<IEnumerable<WorkItemType>> FindWorkItemTypesAsync(int projectId)
        {
            return await DataContext.WorkItemTypes.Where(x => x.ProjectId.Equals(projectId) && !x.Exclude).ToListAsync();
        }

        /// <summary>
        /// A work item type is identified by project and name; a stored one takes the remote's
        /// fields and keeps its Exclude choice.
        /// </summary>
        public async Task AddUpdateAsync(IEnumerable<WorkItemType> workItemTypes)
        {
            foreach (var item in workItemTypes)
            {
                var current = await DataContext.WorkItemTypes.FirstOrDefaultAsync(x => x.ProjectId.Equals(item.ProjectId) && x.Name.Equals(item.Name));
                if (current == null)
                {
                    DataContext.WorkItemTypes.Add(item);
                }
                else
                {
                    current.UpdateFrom(item);
                    item.Id = current.Id;
                }
            }

            await DataContext.SaveChangesAsync();
        }

        /// <summary>
        /// Deletes the project's stored work item types whose name is not in liveNames.
        /// </summary>
        public async Task CleanUpAsync(int projectId, IEnumerable<string> liveNames)
        {
            var removed = await DataContext.WorkItemTypes.Where(x => x.ProjectId.Equals(projectId) && !liveNames.Contains(x.Name)).ToListAsync();
            DataContext.WorkItemTypes.RemoveRange(removed);

            await DataContext.SaveChangesAsync();
        }
    }
}
