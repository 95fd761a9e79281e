/*
 * Asynchronous logging contract for exceptions and typed event descriptions, with a settable
 * DisableDatabase flag.
 */
using System;
using System.Threading.Tasks;
using Velribex.DevOps.Entities.Enums;

namespace Velribex.DevOps.Service.Contracts
{
    public interface ILoggingService
    {
        bool DisableDatabase { get; set; }

        Task LogErrorAsync(Exception ex);

        Task LogEventAsync(LogEntryType logType, string description);
    }
}
