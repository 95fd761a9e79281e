using Microsoft.EntityFrameworkCore.Migrations;

namespace Velribex.DevOps.Database.Sqlite.Migrations
{
    public partial class InitalSqlite : Migration {
    }
}
