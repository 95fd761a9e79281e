using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velribex.DevOps.Database.MySql.Migrations
{
    [DbContext(typeof(MySqlDataContext))]
    [Migration("20261213225829_Addedsubscriptionsupport")]
    public partial class Addedsubscriptionsupport : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Settings is created by InitialMySql, whose migration id sorts before this one, so
            // the table exists here. Existing rows get NULL in the new nullable text columns.
            migrationBuilder.AddColumn<string>(
                name: "Edition",
                table: "Settings",
                type: "longtext",
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // The false default fills existing Settings rows, so a NOT NULL column can be added to
            // a table that already holds data.
            migrationBuilder.AddColumn<bool>(
                name: "IsSubscription",
                table: "Settings",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<string>(
                name: "LicenceToken",
                table: "Settings",
                type: "longtext",
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "SerialToken",
                table: "Settings",
                type: "longtext",
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards their stored values. Running Up again brings back
            // NULL and false, not the old data.
            migrationBuilder.DropColumn(
                name: "Edition",
                table: "Settings");

            migrationBuilder.DropColumn(
                name: "IsSubscription",
                table: "Settings");

            migrationBuilder.DropColumn(
                name: "LicenceToken",
                table: "Settings");

            migrationBuilder.DropColumn(
                name: "SerialToken",
                table: "Settings");
        }
    }
}
