using System;
using System.Linq;
using System.Threading.Tasks;
using Velribex.DevOps.Database;
using Velribex.DevOps.Local;
using MySqlConnector;
using Microsoft.EntityFrameworkCore;

namespace Velribex.DevOps.Database.MySql {
    using Pomelo.EntityFrameworkCore.MySql;

    public class MySqlDataContext : BaseDataContext, IMySqlDataContext {
		protected override string MasterConnectionString { get; }

		public MySqlDataContext() {
		}

		public MySqlDataContext(DbContextOptions options) :
			base(options) {
		}

		/// <inheritdoc />
		public override void EnsureConfigured() {
			// Applies every pending migration in order, creating the database first if it does not
			// exist.
			Database.Migrate();
		}

		/// <inheritdoc />
		public override async Task EnsureConfiguredAsync() {
			await Database.MigrateAsync();
		}

		public static MySqlDataContext WithSettings(LocalSettings settings) {
			var connectionString = settings.BuildMySqlConnectionString();
			
			var builder = new DbContextOptionsBuilder<MySqlDataContext>();
			// ServerVersion.AutoDetect connects to the server to read its version, so this factory
			// fails when the server is unreachable.
			builder.UseMySql(
				connectionString,
				ServerVersion.AutoDetect(connectionString),
				options => { })
			;

			return new MySqlDataContext(builder.Options) {ConnectionString = connectionString};
		}

		public override bool CheckRequiresMigration() {
			return Database.GetPendingMigrations().Any();
		}

		public override async Task<bool> CheckRequiresMigrationAsync() {
			return (await Database.GetPendingMigrationsAsync()).Any();
		}

		/// <inheritdoc />
		public override async Task<bool> CanConnectToServerAsync() {
			try {
				// Opening then closing proves reachability and credentials; any exception is
				// reported as false rather than thrown. No database is named, so the server
				// answers before the target database exists.
				var builder = new MySqlConnectionStringBuilder(ConnectionString) { Database = "" };
				await using var connection = new MySqlConnection(builder.ConnectionString);
				await connection.OpenAsync();
				return true;
			} catch (Exception) {
				return false;
			}
		}

		/// <inheritdoc />
		public override async Task<bool> ExistsAsync() {
			// Existence is judged only by whether a connection to the database opens, not by
			// checking that the schema is present.
			try {
				await Database.OpenConnectionAsync();
				await Database.CloseConnectionAsync();
				return true;
			} catch (Exception) {
				return false;
			}
		}
	}
}
