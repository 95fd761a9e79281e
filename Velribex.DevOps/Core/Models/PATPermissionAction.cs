namespace Velribex.DevOps.Core.Models
{
  /// <summary>
  /// One action a personal access token is allowed in an area.
  /// </summary>
  public class PATPermissionAction
  {
  }
}
