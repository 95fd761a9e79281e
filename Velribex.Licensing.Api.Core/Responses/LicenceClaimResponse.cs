/*
 * Result of a licence claim: an outcome code, plus licence text and a token that may both be null.
 */
using Velribex.Licensing.Api.Core.Enums;

namespace Velribex.Licensing.Api.Core.Responses
{
    public class LicenceClaimResponse
    {
        public LicenceOperationResult Result { get; set; }

        public string? Licence { get; set; }

        public string? Token { get; set; }
    }
}
