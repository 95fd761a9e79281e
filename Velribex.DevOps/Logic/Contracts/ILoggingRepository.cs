/*
 * Contract for the event log: reading entries between two times, clearing them all, and adding one
 * typed entry.
 */
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;

namespace Velribex.DevOps.Logic.Contracts;

/// <summary>
/// The event log table.
/// </summary>
public interface ILoggingRepository : IDisposable
{
    Task<List<LogEntry>> FindAsync(DateTime from, DateTime to);
    Task ClearAsync();
    Task LogEventAsync(LogEntryType logType, string description);
}
