/*
 * Converts between LocalSettings and SQL Server connection strings in both directions.
 * BuildMsSqlConnectionString joins server and optional port into one data source and chooses
 * integrated security or a user name and password. ApplyConnectionString reverses this, splitting
 * the data source at the comma to restore server and port.
 */
using Velribex.DevOps.Local;
using Velribex.DevOps.Local.Enums;
using Microsoft.Data.SqlClient;

namespace Velribex.DevOps.Core.Models;

public static class LocalSettingsExtensions
{
  public static string BuildMsSqlConnectionString(this LocalSettings settings)
  {
    var builder = new SqlConnectionStringBuilder();
    // With Server "db01" and PortNumber 1433 the data source becomes "db01,1433"; with no port it
    // is just "db01".
    var dataSource = settings.PortNumber != null ? $"{settings.Server},{settings.PortNumber}" : settings.Server;

    builder.DataSource = dataSource;
    builder.InitialCatalog = settings.Database;

    if (settings.TrustedConnection)
    {
      builder.IntegratedSecurity = true;
    }
    else
    {
      builder.UserID = settings.Username;
      builder.Password = settings.Password;
    }

    builder.TrustServerCertificate = false;
    builder.ConnectTimeout = 10;
    builder.MultipleActiveResultSets = true;

    return builder.ConnectionString;
  }

  public static void ApplyConnectionString(this SqlConnectionStringBuilder builder, LocalSettings settings, ConnectionType connectionType)
  {
    var server = builder.DataSource;

    // int.Parse throws if the text after the comma is not a number, so "db01,abc" fails here
    // before any setting is changed.
    if (server.Contains(","))
    {
      var serverParts = server.Split(",");
      settings.Server = serverParts[0];
      settings.PortNumber = int.Parse(serverParts[1]);
    }
    else
    {
      settings.Server = server;
      settings.PortNumber = null;
    }

    settings.ConnectionType = connectionType;
    settings.Database = builder.InitialCatalog;
    settings.TrustedConnection = builder.IntegratedSecurity;
    // With integrated security the builder's user name and password are not used, so both are
    // blanked rather than carried over.
    settings.Username = !settings.TrustedConnection ? builder.UserID : string.Empty;
    settings.Password = !settings.TrustedConnection ? builder.Password : string.Empty;
  }
}
