/*
 * Exposes the serial-number and licence service entry points that LicenceApiClient implements.
 */
using Velribex.Licensing.Api.Client.Services;

namespace Velribex.Licensing.Api.Client
{
    public interface ILicenceApiClient
    {
        ISerialNumberService SerialNumbers { get; }
        ILicencesService Licences { get; }
    }
}
