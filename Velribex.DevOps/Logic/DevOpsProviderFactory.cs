/*
 * Turns an organisation's type into a DevOps provider: the Azure DevOps and DevOps Server types
 * both get an AzureDevOpsProvider built from the organisation. Any other type throws. The
 * three-argument overload wraps its values in an OrganisationValidator and passes it to the first
 * Build, so both entry points share one switch.
 */
using Velribex.DevOps.Core.Contracts;
using Velribex.DevOps.Logic.Contracts;
using System;

namespace Velribex.DevOps.Logic
{
    public class DevOpsProviderFactory : IDevOpsProviderFactory
    {
        public IDevOpsProvider Build(IOrganisation organisation)
        {
            IDevOpsProvider result = null;

            switch (organisation.OrganisationType)
            {
                case Core.Enums.OrganisationType.AzureDevOps:
                case Core.Enums.OrganisationType.DevOpsServer:
                    {
                        result = new AzureDevOpsProvider(organisation);
                        break;
                    }
                default:
                    // Every other OrganisationType value ends here, so Build never returns null.
                    throw new Exception("Unexpected DevOps provider");
            }

            return result;
        }
        public IDevOpsProvider Build(string url, string pat, Core.Enums.OrganisationType organisationType)
        {
            return Build(new Core.Models.OrganisationValidator()
                                        { 
                                            Url = url,
                                            PAT = pat,
                                            OrganisationType = organisationType
                                        });
        }

        #region IDisposable

        /// <summary>
        /// The factory holds no state, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {

        }

        #endregion IDisposable

    }
}
