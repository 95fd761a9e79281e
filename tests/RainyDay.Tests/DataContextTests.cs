using Microsoft.EntityFrameworkCore;
using Velribex.DevOps.Database;
using Velribex.DevOps.Database.MsSql;
using Velribex.DevOps.Database.MySql;
using Velribex.DevOps.Database.Sqlite;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Local;

namespace RainyDay.Tests;

public class DataContextTests
{
    private static async Task CreateMigrateAndStoreAsync(Func<IDataContext> build)
    {
        using (var context = build())
        {
            Assert.True(await context.CanConnectToServerAsync());
            Assert.False(await context.ExistsAsync());
            await context.EnsureDatabaseConfiguredAsync();
            Assert.True(await context.ExistsAsync());
            context.Organisations.Add(new Organisation { Name = "Contoso", Url = "http://127.0.0.1/contoso", PAT = "pat" });
            context.Settings.Add(new Settings { Id = 1, AdminEmailAddress = "admin@example.test", IsSubscription = true });
            await context.SaveChangesAsync();
        }

        using (var context = build())
        {
            // A second run finds nothing left to migrate and keeps the rows.
            await context.EnsureDatabaseConfiguredAsync();
            var organisation = await context.Organisations.SingleAsync();
            Assert.Equal("Contoso", organisation.Name);
            Assert.True((await context.Settings.SingleAsync()).IsSubscription);
            Assert.Empty(await context.Backups.ToListAsync());
        }
    }

    [Fact]
    public Task Sqlite_file_is_created_migrated_and_keeps_rows()
    {
        var settings = TestDatabases.Sqlite();
        return CreateMigrateAndStoreAsync(() => SqliteDataContext.WithSettings(settings));
    }

    [Fact]
    public Task MySql_database_is_created_migrated_and_keeps_rows()
    {
        var settings = TestDatabases.MySql();
        return CreateMigrateAndStoreAsync(() => MySqlDataContext.WithSettings(settings));
    }

    [Fact]
    public async Task Checks_are_false_for_an_unreachable_server_and_a_missing_database()
    {
        var unreachable = new LocalSettings { Server = "127.0.0.1", PortNumber = 1, Database = "RainyDay", Username = "sa", Password = "x" };
        using (var context = MsSqlDataContext.WithSettings(unreachable))
        {
            Assert.False(await context.CanConnectToServerAsync());
            Assert.False(await context.ExistsAsync());
        }

        using (var context = MySqlDataContext.WithSettings(TestDatabases.MySql()))
        {
            Assert.False(await context.ExistsAsync());
        }
    }
}
