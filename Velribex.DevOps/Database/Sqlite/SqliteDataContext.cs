/*
 * Entity Framework Core context for a SQLite database file. A factory builds it from local
 * settings, and its overrides answer connection and migration checks and apply migrations through
 * the Database facade.
 */
using Velribex.DevOps.Local;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Velribex.DevOps.Database.Sqlite;

public class SqliteDataContext : BaseDataContext, ISqlieDataContext {

    protected override string MasterConnectionString { get; }

    public SqliteDataContext() {
    }

    public SqliteDataContext(DbContextOptions<SqliteDataContext> options) : base(options) {
    }

    public static SqliteDataContext WithSettings(LocalSettings settings) {

        string connectionString = settings.BuildSqliteConnectionString();

        DbContextOptionsBuilder<SqliteDataContext> builder = new();

        // Only the provider is chosen here; the connection string built from the settings is
        // assigned afterwards through the ConnectionString initializer.
        builder.UseSqlite("", options => {

        });

        return new SqliteDataContext(builder.Options) {
            ConnectionString = connectionString
        };
    }

    public override Task<Boolean> CanConnectToServerAsync() {
        // Reports the server as reachable without attempting any connection.
        return Task.FromResult(true);
    }

    public override Boolean CheckRequiresMigration() {
        // True when at least one migration in the model is not yet applied to the database.
        return Database.GetPendingMigrations().Count() > 0;
    }

    public override async Task<Boolean> CheckRequiresMigrationAsync() {
        return (await Database.GetPendingMigrationsAsync()).Count() > 0;
    }
    
    public override void EnsureConfigured() {
        Database.Migrate();
    }

    public override async Task EnsureConfiguredAsync() {
        await Database.MigrateAsync();
    }
}
