/*
 * Two flags for hiding the connection settings and the admin password settings.
 */
namespace Velribex.DevOps.Core.Models
{
  public class SetupOptions
  {
    public bool HideConnectionSettings { get; set; }
    public bool HideAdminPasswordSettings { get; set; }
  }
}
