using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;


#nullable disable

namespace Velribex.DevOps.Database.Sqlite.Migrations
{
    public partial class InitalSqlite : Migration
    {
        /// <summary>
        /// Reverses the initial schema by dropping every table. Dependent tables go before the
        /// tables they reference, so SQLite's foreign key checks never see a row pointing at a
        /// dropped parent.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AvailableFeeds");

            migrationBuilder.DropTable(
                name: "Branches");

            migrationBuilder.DropTable(
                name: "EventLog");

            migrationBuilder.DropTable(
                name: "FeedArtifactBackups");

            migrationBuilder.DropTable(
                name: "Feeds");

            migrationBuilder.DropTable(
                name: "Notifications");

            migrationBuilder.DropTable(
                name: "Pipelines");

            migrationBuilder.DropTable(
                name: "RepoBranchBackups");

            migrationBuilder.DropTable(
                name: "Settings");

            migrationBuilder.DropTable(
                name: "Wikis");

            migrationBuilder.DropTable(
                name: "WorkItemAttachmentBackups");

            migrationBuilder.DropTable(
                name: "WorkItemTypes");

            // Repositories is dropped only after Branches, Pipelines and RepoBranchBackups, which
            // come earlier in the order.
            migrationBuilder.DropTable(
                name: "Repositories");

            migrationBuilder.DropTable(
                name: "FeedBackups");

            migrationBuilder.DropTable(
                name: "RepoBackups");

            migrationBuilder.DropTable(
                name: "WorkItemBackups");

            // The parent tables Projects, ProjectBackups, Backups and Organisations come last.
            // Moving any of them before their dependents can make the rollback fail.
            migrationBuilder.DropTable(
                name: "Projects");

            migrationBuilder.DropTable(
                name: "ProjectBackups");

            migrationBuilder.DropTable(
                name: "Backups");

            migrationBuilder.DropTable(
                name: "Organisations");
        }
    }
}
