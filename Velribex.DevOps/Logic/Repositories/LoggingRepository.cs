/*
 * Writes and reads event log entries, each stamped with local time when it is logged. Reads filter
 * by an inclusive time range and return entries newest first. Clearing deletes the whole log in
 * one save.
 */
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Logic.Contracts;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velribex.DevOps.Logic.Repositories
{
    internal class LoggingRepository : RepositoryBase, ILoggingRepository
    {
        public LoggingRepository(IDataContextFactory datacontext)
              : base(datacontext)
        {
        }

        /// <summary>
        /// Both bounds are inclusive. Entries are stamped with DateTime.Now, so from and to should
        /// be local times as well.
        /// </summary>
        public async Task<List<LogEntry>> FindAsync(DateTime from, DateTime to)
        {
           return await DataContext.EventLog.Where(x => x.Timestamp >= from && x.Timestamp <= to)
                                            .OrderByDescending(x => x.Timestamp)
                                            .ToListAsync();
        }

        public async Task ClearAsync()
        {
            // RemoveRange enumerates the set, so every entry is loaded and tracked before it is
            // deleted on save.
            var entries = DataContext.EventLog;
            DataContext.EventLog.RemoveRange(entries);

            await DataContext.SaveChangesAsync();
        }

        public async Task LogEventAsync(LogEntryType logType, string description)
        {                          

            var entry = new LogEntry
            {
                LogType = logType,
                Description = description, 
                Timestamp = DateTime.Now
            };

            DataContext.EventLog.Add(entry);

            await DataContext.SaveChangesAsync();
        }
    }
}
