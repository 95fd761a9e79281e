/*
 * Kinds of detail a backup covers, from repositories to pipelines.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum BackupDetailType
    {
        Repository,
        WorkItems,
        Feed,
        Wiki,
        Pipelines
    }
}
