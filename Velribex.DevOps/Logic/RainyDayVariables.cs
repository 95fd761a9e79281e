/*
 * Exposes the product suite name and the running assembly's version, read once by the static
 * constructor.
 */
using System;

namespace Velribex.DevOps.Logic
{
    public static class RainyDayVariables
    {
        public static Version Version { get; }
        public const string ProductSuiteName = "RainyDay Backup";

        static RainyDayVariables()
        {
            Version = typeof(RainyDayVariables).Assembly.GetName().Version;
        }
    }
}
