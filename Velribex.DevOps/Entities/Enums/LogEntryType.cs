/*
 * Log severities from Trace up to Critical, with None last.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum LogEntryType
    {
        Trace,
        Debug,
        Information,
        Warning,
        Error,
        Critical,
        None
    }
}
