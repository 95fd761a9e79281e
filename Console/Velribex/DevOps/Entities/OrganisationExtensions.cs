using System.Collections.Generic;
using Console.ViewModels.Backups;

namespace Velribex.DevOps.Entities;

/// <summary>
/// Turns organisations into item view models, one for each, in input order; an empty sequence gives
/// an empty list.
/// </summary>
public static class OrganisationExtensions
{
    public static List<OrganisationItemViewModel> BuildViewModelList(this IEnumerable<Organisation> items)
    {
        var ret = new List<OrganisationItemViewModel>();
        foreach (var item in items)
        {
            ret.Add(new OrganisationItemViewModel(item));
        }

        return ret;
    }
}
