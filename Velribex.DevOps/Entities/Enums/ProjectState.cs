/*
 * The negative members Unchanged and All sit below the states numbered 0 to 4.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum ProjectState
    {
        Unchanged = -2,

        All = -1,
        New = 0,
        WellFormed = 1,
        Deleting = 2,
        CreatePending = 3,
        Deleted = 4,
    }
}
