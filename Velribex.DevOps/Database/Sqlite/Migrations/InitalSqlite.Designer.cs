using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velribex.DevOps.Database.Sqlite.Migrations
{
    [DbContext(typeof(SqliteDataContext))]
    [Migration("20261213225748_InitalSqlite")]
    public partial class InitalSqlite : Migration {
    }
}
