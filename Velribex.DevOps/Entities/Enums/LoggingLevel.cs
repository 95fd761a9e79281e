/*
 * Logging detail: errors only, or verbose output.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum LoggingLevel
    {
        ErrorsOnly,
        Verbose
    }
}
