/*
 * Contract for obtaining a session; implementations store it on the client instead of returning
 * it.
 */
using System.Threading.Tasks;

namespace Velribex.Licensing.Api.Client
{
    internal interface ISessionService
    {
        Task GenerateSessionTokenAsync();
    }
}
