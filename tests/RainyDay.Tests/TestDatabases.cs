using Velribex.DevOps.Local;
using Velribex.DevOps.Local.Enums;

namespace RainyDay.Tests;

/// <summary>
/// Connection settings for the test databases: a SQLite file in a new temporary folder, or a new
/// database on the MariaDB server that .ci/run starts (RAINYDAY_MYSQL_* override the defaults).
/// </summary>
public static class TestDatabases
{
    public static string NewFolder()
    {
        var folder = Path.Combine(Path.GetTempPath(), "rainyday-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static LocalSettings Sqlite(string folder = null) => new LocalSettings
    {
        Id = 1,
        ConnectionType = ConnectionType.Sqlite,
        Server = folder ?? NewFolder(),
        Database = "rainyday.db",
        TrustedConnection = true,
    };

    public static LocalSettings MySql() => new LocalSettings
    {
        Id = 1,
        ConnectionType = ConnectionType.MySql,
        Server = Environment.GetEnvironmentVariable("RAINYDAY_MYSQL_HOST") ?? "127.0.0.1",
        PortNumber = int.Parse(Environment.GetEnvironmentVariable("RAINYDAY_MYSQL_PORT") ?? "3306"),
        Username = Environment.GetEnvironmentVariable("RAINYDAY_MYSQL_USER") ?? "rainyday",
        Password = Environment.GetEnvironmentVariable("RAINYDAY_MYSQL_PASSWORD") ?? "rainyday",
        Database = "rainyday_" + Guid.NewGuid().ToString("N").Substring(0, 12),
    };
}
