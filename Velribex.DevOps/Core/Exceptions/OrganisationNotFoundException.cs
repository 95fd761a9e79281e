/*
 * Exception with a fixed message saying the organisation cannot be found.
 */
namespace Velribex.DevOps.Core.Exceptions
{
  public class OrganisationNotFoundException : Exception
  {
    public OrganisationNotFoundException() : base("The Organisation cannot be found")
    {

    }
  }
}
