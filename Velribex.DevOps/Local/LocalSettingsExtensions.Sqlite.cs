/*
 * Builds a SQLite connection string whose data source is the settings' server folder joined with
 * the database file name.
 */
using System.IO;

using Microsoft.Data.Sqlite;

namespace Velribex.DevOps.Local;

public static partial class LocalSettingsExtensions {
    public static string BuildSqliteConnectionString(this LocalSettings settings) {

        SqliteConnectionStringBuilder builder = new();

        string path = Path.Combine(settings.Server!, settings.Database!);

        builder.DataSource = path;

        return builder.ConnectionString;
    }
}
