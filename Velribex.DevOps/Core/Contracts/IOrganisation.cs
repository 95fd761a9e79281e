/*
 * Organisation contract exposing the URL, the access token and whether it is a cloud or server
 * type. It also says whether closed work items are included and gives an optional last work item
 * sync time.
 */
using Velribex.DevOps.Core.Enums;

namespace Velribex.DevOps.Core.Contracts
{
  public interface IOrganisation
  {
    int Id { get; }
    string Url { get; }

    string PAT { get; }

    OrganisationType OrganisationType { get; }


    bool IncludeClosedWorkITems { get; }
    DateTime? LastWorkItemSync { get; }

  }
}
