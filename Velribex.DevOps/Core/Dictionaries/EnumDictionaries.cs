/*
 * Maps each OrganisationType to a display label. The property body builds a new dictionary on
 * every read, so a caller may change the result without affecting later reads. ToOptions turns the
 * dictionary into option objects.
 */
using Velribex.DevOps.Core.Enums;
using System.Collections.Generic;

namespace Velribex.DevOps.Core.Dictionaries
{
    public  class EnumDictionaries
    {
        public static Dictionary<OrganisationType, string> OrganisationTypeDictionary => new Dictionary<OrganisationType, string>()
        {
            { OrganisationType.AzureDevOps , "Azure DevOps Services (Cloud)" },
             { OrganisationType.DevOpsServer  , "Azure DevOps Server (On-Premises)" }
        };
    }
}
