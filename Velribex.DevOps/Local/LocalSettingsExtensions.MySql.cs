/*
 * Turns local settings into a MySQL connection string by copying the server, optional port,
 * database and credentials into a MySqlConnectionStringBuilder.
 */
using MySqlConnector;

namespace Velribex.DevOps.Local {
	public static partial class LocalSettingsExtensions {
		public static string BuildMySqlConnectionString(this LocalSettings settings) {
			var builder = new MySqlConnectionStringBuilder();

			builder.Server = settings.Server;
			// Without a port number, Port stays unset and the builder's default applies.
			if (settings.PortNumber is not null)
				builder.Port = (uint) settings.PortNumber.Value;
			builder.Database = settings.Database;
			builder.UserID = settings.Username;
			builder.Password = settings.Password;
			
			return builder.ToString();
		}
	}
}
