using Velribex.Licensing.Api.Core.Enums;

namespace Velribex.Licensing.Api.Core.Responses
{
    public class SerialNoValidationResponse
    {
        /// <summary>
        /// Uses SerialNumberOpertationResult, so check it with ValidateSerialNumberOperationResult,
        /// not the licence variant.
        /// </summary>
        public SerialNumberOpertationResult Result { get; set; }

        public string? Token { get; set; }

        /// <summary>
        /// If this returns true then its a subscription licence
        /// </summary>
        public bool IsSubscription { get; set; }
    }
}
