/*
 * Exception for a denied permission that keeps the inner exception. Its Message adds the area and
 * type given to the constructor, so area "Work Items" and type "Read" give "Permission Denied -
 * Work Items - Read".
 */
using Velribex.DevOps.Core.Contracts;

namespace Velribex.DevOps.Core.Exceptions
{
  public class PATPermissionDeniedException : Exception
  {
    string _area = "";
    string _type = "";

    public override string Message => $"{base.Message} - {_area} - {_type}";

    public PATPermissionDeniedException(IOrganisation organisation, string area, string type , Exception innerException) : base("Permission Denied", innerException)
    {
      _area = area;
      _type = type;
    }
  }
}
