/*
 * Stores the branches of a repository. It adds names that are not yet stored and deletes those no
 * longer reported as live. A branch is identified by its repository id and name rather than by its
 * Id. A single add either saves at once or defers the save. The batch add defers each item and
 * saves once at the end, so the whole batch goes through a single SaveChangesAsync call.
 */
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Logic.Contracts;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velribex.DevOps.Logic.Repositories
{
    internal class BranchRepository : RepositoryBase, IBranchRepository
    {
        private readonly IRepoRepository _repoRepository;

        public BranchRepository(IDataContextFactory datacontext, IRepoRepository repoRepository)
            : base(datacontext)
        {
            _repoRepository = repoRepository;
        }

        public async Task<List<Branch>> FindBranchesAsync(int repositoryId)
        {
            return await DataContext.Branches.Where(x => x.RepositoryId.Equals(repositoryId)).ToListAsync();
        }

        /// <summary>
        /// Returns null when no branch has this id.
        /// </summary>
        public async Task<Branch> FindBranchAsync(int id)
        {
            return await DataContext.Branches.FirstOrDefaultAsync(x => x.Id.Equals(id));
        }


        public async Task<Branch> FindBranchAsync(int repositoryId, string name)
        {
            return await DataContext.Branches.FirstOrDefaultAsync(x => x.RepositoryId.Equals(repositoryId) && x.Name.Equals(name));
        }
     

        public async Task AddUpdateAsync(IEnumerable<Branch> branches)
        {
            foreach (var item in branches)
            {
                await AddUpdateAsync(item, true);
            }

            await DataContext.SaveChangesAsync();

        }

        /// <summary>
        /// Only inserts. When a branch with the same repository and name exists, its Id is copied
        /// onto the passed object and nothing else is changed or saved. With delaySave true, a new
        /// row stays pending for a later save.
        /// </summary>
        public async Task AddUpdateAsync(Branch branch, bool delaySave = false)
        {
            var repo = await _repoRepository.FindRepoAsync(branch.RepositoryId); 

            var current = await FindBranchAsync(branch.RepositoryId, branch.Name);

            if (current == null)
            {
                DataContext.Branches.Attach(branch);
                DataContext.Branches.Add(branch);
            }
            else
            {
                branch.Id = current.Id;
                return; 
            }

            if (!delaySave)
            {
                await DataContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Example: with main and dev stored and a live list of {main}, dev is removed. An empty
        /// live list removes every branch of the repository.
        /// </summary>
        public async Task CleanUpAsync(int repositoryId, IEnumerable<string> liveBranches)
        {
            var current = await FindBranchesAsync(repositoryId);
            var removed = current.Where(x => !liveBranches.Contains(x.Name));
            DataContext.Branches.RemoveRange(removed);

            await DataContext.SaveChangesAsync();
        }
    }
}
