/*
 * Choices for how git branches are taken during a backup.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum GitBranchMode
    {
        Checkout_All_Branches,
        Default_Branch_Only,
        Store_Branches_In_A_Seperate_Folder
    }
}
