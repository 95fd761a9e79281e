using System;
using Velribex.DevOps.Service.Contracts;

namespace Velribex.DevOps.Service.Providers.Tasks
{
    /// <summary>
    /// Allows tasks to log and disposes loggingservice
    /// </summary>
    public abstract class TaskBase : IDisposable
    {
        /// <summary>
        /// Set once by the constructor and cleared by Dispose.
        /// </summary>
        private ILoggingService _logger;
        protected ILoggingService Logger { get => _logger; }

        /// <summary>
        /// Provide logger
        /// </summary>
        /// <param name="logger"></param>
        public TaskBase(ILoggingService logger)
        {
            _logger = logger;
        }
        public virtual void Dispose()
        {
            // Drops the reference so a disposed task no longer holds the logging service; Logger
            // returns null afterwards.
            _logger = null;
        }
    }

}
