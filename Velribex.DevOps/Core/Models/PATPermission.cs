/*
 * Describes a token permission by id and display name, with its actions and a readable flag.
 * Actions starts as an empty list, so adding to it needs no null check.
 */
namespace Velribex.DevOps.Core.Models
{
  public class PATPermission
  {
    public PATPermission()
    {

      Actions = new List<PATPermissionAction>();
    }

    public Guid Id { get; set; }

    public string DisplayName { get; set; }

    public List<PATPermissionAction> Actions { get; set; }

    public bool HasReadablePermissions { get; set; }
  }
}
