/*
 * Adds a Microsoft.Extensions.Logging logger typed by the category parameter to the logging
 * contract.
 */
using Microsoft.Extensions.Logging;

namespace Velribex.DevOps.Service.Contracts
{
    public interface ILoggingService<out TCategoryName> : ILoggingService
    {
        ILogger<TCategoryName> Logger { get; }
    }
}
