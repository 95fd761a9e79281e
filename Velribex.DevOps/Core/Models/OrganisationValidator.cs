/*
 * An IOrganisation whose Id, Url, PAT and type can be set directly. Id is -1 unless it is set,
 * closed work items are never included, and the last sync time is always null.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Core.Enums;

namespace Velribex.DevOps.Core.Models
{
  public class OrganisationValidator : IOrganisation
  {

    public OrganisationValidator()
    {
      Id = -1;
    }
    public int Id { get; set; }

    public string Url { get; set; }

    public string PAT { get; set; }

    public OrganisationType OrganisationType { get; set; }

    public bool IncludeClosedWorkITems => false;

    public DateTime? LastWorkItemSync => null;
  }
}
