/*
 * Disposable contract that backs up an organisation under an existing backup id for a given
 * product edition and returns a TaskResult.
 */
using System;
using System.Threading.Tasks;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Entities;


namespace Velribex.DevOps.Service.Contracts
{
    public interface IOrganisationBackupManager : IDisposable
    {
        Task<TaskResult> BackupAsync(Organisation organisation, int backupId, ProductEdition edition);
    }


}
