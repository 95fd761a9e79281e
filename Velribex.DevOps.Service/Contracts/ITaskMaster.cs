/*
 * Worker contract exposing IsRunning and a Run method that takes a stopping token.
 */
using System.Threading;

namespace Velribex.DevOps.Service.Contracts
{
    public interface ITaskMaster
    {
        bool IsRunning { get; }

        void Run(CancellationToken stoppingToken);
    }

    
}
