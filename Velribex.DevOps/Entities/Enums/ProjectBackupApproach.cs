/*
 * Whether all projects or only selected ones are backed up.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum ProjectBackupApproach
    {
        All,
        Selected,
    }
}
