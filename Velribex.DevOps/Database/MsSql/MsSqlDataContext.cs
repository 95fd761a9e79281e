/*
 * An Entity Framework Core context for SQL Server that applies migrations and checks whether the
 * server and the database can be reached. Its connection string comes from the options' SQL Server
 * extension or from WithSettings, which builds it from LocalSettings. MasterConnectionString is
 * derived from that string by switching the database to master.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Local;
using Microsoft.Data.SqlClient;
using Microsoft.Data.SqlClient.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.SqlServer.Infrastructure.Internal;

namespace Velribex.DevOps.Database.MsSql;

public class MsSqlDataContext : BaseDataContext, IMsSqlDataContext
{
  /// <summary>
  /// Pointing at master lets the server be tested before the target database has been created.
  /// </summary>
  protected override string MasterConnectionString
  {
    get
    {
      var connectionStringBuilder = new SqlConnectionStringBuilder(ConnectionString);
      connectionStringBuilder.InitialCatalog = "master";
      connectionStringBuilder.ConnectTimeout = 10;

      return connectionStringBuilder.ConnectionString;
    }
  }

  public MsSqlDataContext() : base() { }

  public MsSqlDataContext(DbContextOptions<MsSqlDataContext> options) : base(options)
  {
    // The connection string is copied only when the options were configured with UseSqlServer;
    // otherwise ConnectionString stays as the base class leaves it.
    if (options.FindExtension<SqlServerOptionsExtension>() is { } relationalExtension)
    {
      ConnectionString = relationalExtension.ConnectionString;
    }
  }

  protected override void OnModelCreating(ModelBuilder modelBuilder)
  {
    base.OnModelCreating(modelBuilder);
    // Settings is a single row that is added with its own key (Settings.Default, Id 1); SQL Server
    // refuses an explicit value for an identity column.
    modelBuilder.Entity<Entities.Settings>().Property(x => x.Id).ValueGeneratedNever();
  }

  public override void EnsureConfigured()
  {
    base.Database.Migrate();
  }

  public override async Task EnsureConfiguredAsync()
  {
    await base.Database.MigrateAsync();
  }

  public static MsSqlDataContext WithSettings(LocalSettings settings)
  {
    var connectionString = settings.BuildMsSqlConnectionString();
    var optionsBuilder = new DbContextOptionsBuilder<MsSqlDataContext>();
    optionsBuilder.UseSqlServer(connectionString);

    return new MsSqlDataContext(optionsBuilder.Options) { ConnectionString = connectionString };
  }

  public override bool CheckRequiresMigration()
  {
    // True when at least one migration known to the context has not yet been applied to the
    // database.
    return Database.GetPendingMigrations().Count() > 0;
  }

  public override async Task<bool> CheckRequiresMigrationAsync()
  {
    return (await Database.GetPendingMigrationsAsync()).Count() > 0;
  }

  public override async Task<bool> CanConnectToServerAsync()
  {
    try
    {
      // Any exception while connecting is reported as false, so a caller gets a plain yes or no
      // about the server.
      return await DataConnection.CanConnectAsync(MasterConnectionString, 10, false);
    }
    catch (Exception)
    {
      return false;
    }
  }

  public override async Task<bool> ExistsAsync()
  {
    try
    {
      // Unlike CanConnectToServerAsync this uses the database's own connection string, so it
      // returns false when the server is reachable but the database is missing.
      return await DataConnection.CanConnectAsync(ConnectionString, 10, false);
    }
    catch (Exception)
    {
      return false;
    }
  }
}
