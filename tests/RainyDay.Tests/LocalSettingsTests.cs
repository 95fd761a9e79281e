/*
 * Checks the local settings layer: the settings file that ConfigurationHelper keeps in a folder,
 * how a parsed SQL Server connection string overwrites LocalSettings, and when LocalSettings
 * counts as having connection details.
 */
using Microsoft.Data.SqlClient;
using Velribex.DevOps.Core.Models;
using Velribex.DevOps.Local;
using Velribex.DevOps.Local.Enums;

namespace RainyDay.Tests;

public class LocalSettingsTests
{
    [Fact]
    public void ConfigurationHelper_saves_reloads_resets_and_deletes_the_settings_file()
    {
        var folder = TestDatabases.NewFolder();
        // A new helper creates the file at once, so Exists is true before any Update.
        var helper = new ConfigurationHelper(folder);
        Assert.True(helper.Exists);
        Assert.False(helper.HasConnectionString);

        helper.Update(TestDatabases.Sqlite(folder));
        // A second helper on the same folder reads back what the first one wrote.
        var reloaded = new ConfigurationHelper(folder);
        Assert.Equal("rainyday.db", reloaded.Settings.Database);
        Assert.True(reloaded.HasConnectionString);

        reloaded.Reset();
        // After Reset, a fresh helper reads no database name from the file.
        Assert.Null(new ConfigurationHelper(folder).Settings.Database);

        reloaded.Delete();
        Assert.False(File.Exists(reloaded.FilePath));
    }

    [Fact]
    public void A_connection_string_without_a_port_clears_the_stored_port()
    {
        var settings = new LocalSettings { Server = "db01", PortNumber = 1433 };
        // Server and port are rewritten from Data Source. With no port there, PortNumber becomes
        // null rather than keeping 1433.
        new SqlConnectionStringBuilder("Data Source=db02;Initial Catalog=RainyDay;User ID=sa;Password=secret").ApplyConnectionString(settings, ConnectionType.Microsoft_Sql_Server);
        Assert.Equal(("db02", null), (settings.Server, settings.PortNumber));
        Assert.Equal("db02", new SqlConnectionStringBuilder(settings.BuildMsSqlConnectionString()).DataSource);
    }

    /// <summary>
    /// The four rows cover an empty database, a whitespace password, a trusted connection with no
    /// credentials and full credentials.
    /// </summary>
    [Theory]
    [InlineData("db01", "", null, null, false, false)]
    [InlineData("db01", "RainyDay", "sa", " ", false, false)]
    [InlineData("db01", "RainyDay", null, null, true, true)]
    [InlineData("db01", "RainyDay", "sa", "secret", false, true)]
    public void HasConnectionDetails_needs_server_database_and_credentials_unless_trusted(string server, string database, string username, string password, bool trusted, bool expected)
    {
        var settings = new LocalSettings { Server = server, Database = database, Username = username, Password = password, TrustedConnection = trusted };
        Assert.Equal(expected, settings.HasConnectionDetails);
    }
}
