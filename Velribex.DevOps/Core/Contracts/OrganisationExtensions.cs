/*
 * Splits an organisation's URL at its last slash into a base part and a final segment, returned
 * under the keys "url" and "name".
 */
using System.Collections.Generic;

namespace Velribex.DevOps.Core.Contracts
{
    public static class OrganisationExtensions
    {
        public static Dictionary<string, string> GetUrlComponents(this IOrganisation organisation)
        {
            Dictionary<string, string> results = new Dictionary<string, string>();


            string url = organisation.Url;

            // Only one trailing slash is removed before the split.
            if(url.EndsWith("/"))
            {
                url = url.Substring(0, url.Length - 1);
            }

            // For example, "host/team/org/" loses its trailing slash, then gives "host/team" as
            // url and "org" as name.
            var lastSlash= url.LastIndexOf("/");
            var urlbase = url.Substring(0, lastSlash);
            var orgName = url.Substring(lastSlash +1);

            results.Add("url", urlbase);
            results.Add("name", orgName);
            return results;
        }
    }
}
