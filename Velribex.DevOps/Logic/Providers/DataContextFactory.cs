/*
 * Creates the database context for the configured database type and caches one instance for reuse.
 * Context builds it on first read from the current LocalSettings, which Settings fetches on every
 * access from the IConfigurationHelper resolved through ServiceHost. BuildContext itself makes a
 * new context on each call.
 */
using Velribex.DevOps.Database;
using Velribex.DevOps.Database.MsSql;
using Velribex.DevOps.Database.MySql;
using Velribex.DevOps.Database.Sqlite;
using Velribex.DevOps.Local;
using Velribex.DevOps.Local.Enums;

namespace Velribex.DevOps.Logic.Providers
{
    internal class DataContextFactory : IDataContextFactory, System.IDisposable
    {
        private IDataContext _context;

        public LocalSettings Settings
        {
            get
            {
                return ServiceHost.GetRequiredService<IConfigurationHelper>().Settings;
            }
        }

        public IDataContext Context
        {
            get
            {
                // Later reads return the cached context even if the settings have changed since.
                if (_context == null)
                {
                    _context = BuildContext(Settings);
                }

                return _context;
            }
        }

        public IDataContext BuildContext(LocalSettings connectionSettings)
        {
            IDataContext context;
            switch (connectionSettings.ConnectionType)
            {
                case ConnectionType.Microsoft_Sql_Server:
                    context = MsSqlDataContext.WithSettings(connectionSettings);
                    break;

                case ConnectionType.MySql:
                    context = MySqlDataContext.WithSettings(connectionSettings);
                    break;

                case ConnectionType.Sqlite:
                    context = SqliteDataContext.WithSettings(connectionSettings);
                    break;

                // Any connection type outside the three supported ones is rejected here rather
                // than returning null.
                default:
                    throw new System.Exception("Unexpected connection type");
            }

            return context;
        }

        public void Dispose()
        {
            // Only drops the cached reference, so the next Context read builds a fresh one.
            _context = null;
        }
    }
}
