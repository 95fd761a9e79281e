/*
 * LicenceApiClient is the licensing client's entry point. It holds the base URL, the current
 * session and a flag that chooses REST or gRPC transport. Each access to SerialNumbers or Licences
 * builds a new service bound to this client. All services therefore share the one SessionToken
 * stored here: they fill it on demand and read it when building requests.
 */
using Velribex.Licensing.Api.Client.Services;
using Velribex.Licensing.Api.Client.Services.Rest;
using Velribex.Licensing.Api.Client.Services.Rpc;
using Velribex.Licensing.Api.Core.Responses;
using NorteNix.Portable.WebClient;

namespace Velribex.Licensing.Api.Client
{
    public sealed class LicenceApiClient : WebClientBase, ILicenceApiClient
    {
        /// <summary>
        /// Chooses between the gRPC and REST service classes; it is set only in the constructor.
        /// </summary>
        private bool _grpc;

        internal Session SessionToken { get; set; }

        /// <summary>
        /// True only when a session exists and its Expires time is still later than the local
        /// current time; services create a new session whenever this is false.
        /// </summary>
        internal bool HasSession => !(SessionToken is null) && SessionToken.Expires > DateTime.Now;

        public ISerialNumberService SerialNumbers
        {
            get
            {
                // Builds a fresh service on every get; the session state lives on this client, not
                // on the service.
                return _grpc ? new SerialNumberServiceRpc(this): new SerialNumberService(this);
            }
        }

        public ILicencesService Licences
        {
            get
            {
                return _grpc ? new LicencesServiceRpc(this) : new LicencesService(this);
            }
        }
       

        /// <summary>
        /// grpc defaults to false, so the REST services are used unless the caller passes true.
        /// </summary>
        public LicenceApiClient(bool grpc = false) : base(ServiceUrl.BaseUrl)
        {
            _grpc = grpc;
        }
       
        public override void Dispose()
        {
            // Dropping the token makes HasSession false for any later use of this client.
            SessionToken = null;
            
            base.Dispose();
        }
    }

    internal class ServiceUrl
    {
        internal static string BaseUrl => "https://licensing.example/";
    }
}
