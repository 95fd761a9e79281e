/*
 * Builds the whole MySQL schema for MySqlDataContext from nothing, and removes it again. Up sets
 * utf8mb4 as the database character set. It then creates twenty tables, ordered so that every
 * table a foreign key points at already exists, and ends by adding one index per foreign-key
 * column. Down drops the same twenty tables, ordered so that each table goes only after every
 * table that references it. EF Core finds this class through its DbContext attribute and runs Up
 * or Down depending on whether the Migration attribute's ID is recorded as applied in that
 * context's migrations history table.
 */
using System;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velribex.DevOps.Database.MySql.Migrations
{
    [DbContext(typeof(MySqlDataContext))]
    [Migration("20261213225823_InitialMySql")]
    public partial class InitialMySql : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Sets the default character set for tables created later in this database. Each
            // CreateTable below also repeats utf8mb4 at table level and on every string column, so
            // the schema names utf8mb4 explicitly rather than relying on the server or database
            // default. utf8mb4 accepts four-byte UTF-8 characters, which MySQL's older three-byte
            // utf8 set rejects.
            migrationBuilder.AlterDatabase()
                .Annotation("MySql:CharSet", "utf8mb4");

            // Standalone table with no foreign keys in either direction, so its place in the
            // create and drop order does not matter. Id is a Guid stored as 36 ASCII characters,
            // the hyphenated 8-4-4-4-12 hex form. ascii_general_ci compares without regard to
            // letter case, so upper- and lower-case spellings of one GUID are equal. Every other
            // table here gets an AUTO_INCREMENT int key, but no ValueGenerationStrategy is given
            // on this Id. The database therefore never makes the key, and each insert must carry
            // its own value.
            migrationBuilder.CreateTable(
                name: "EventLog",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    LogType = table.Column<int>(type: "int", nullable: false),
                    Timestamp = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // The primary key on Id is the only index EventLog gets. Timestamp and LogType
                    // are not indexed anywhere in Up, so queries filtering on them have no index
                    // to use.
                    table.PrimaryKey("PK_EventLog", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Standalone table with an int key marked IdentityColumn, which makes MySQL assign Id
            // on insert as AUTO_INCREMENT: in an empty table the first row normally gets 1 and the
            // next 2. datetime(6) keeps microseconds, while a .NET DateTime holds 100-nanosecond
            // ticks, so the seventh fractional digit of a value such as 10:15:30.1234567 does not
            // survive a round trip. DateCreated is required and LastUpdated may be null, a pairing
            // repeated on most tables below.
            migrationBuilder.CreateTable(
                name: "Notifications",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Type = table.Column<int>(type: "int", nullable: false),
                    Subject = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // MySQL requires an AUTO_INCREMENT column to be part of a key, and this
                    // primary key meets that rule. The same holds for every other IdentityColumn
                    // Id in Up.
                    table.PrimaryKey("PK_Notifications", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Root of the per-organisation data. AvailableFeeds, Backups, Feeds and Projects all
            // reference this table with cascading deletes, so it must be created before them and
            // dropped after them. Each bool becomes tinyint(1), which holds 0 or 1 and which the
            // provider reads back as false or true. String columns such as PAT, Url and
            // BackupLocation are longtext, so the schema enforces no length limit on them.
            migrationBuilder.CreateTable(
                name: "Organisations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    OrganisationType = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Url = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PAT = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PATExpiry = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    BackupSchedule = table.Column<int>(type: "int", nullable: false),
                    BackupTimespan = table.Column<double>(type: "double", nullable: false),
                    BackupStartTime = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    GitBranchMode = table.Column<int>(type: "int", nullable: false),
                    StorageMode = table.Column<int>(type: "int", nullable: false),
                    BackupLocation = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BackupRepos = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    BackupAllRepos = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    BackupRepoTags = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    BackupArtifacts = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    BackupAllArtifacts = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    BackupWorkItems = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    BackupAllWorkItems = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    BackupWikis = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    BackupAllWikis = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    BackupPipelines = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    BackupAllPipelines = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    LastSynced = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    NextBackup = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    AutoAddNewProjects = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    AutoAddNewRepos = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    AutoAddNewWorkItemTypes = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    IncludeClosedWorkITems = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    LastWorkItemSync = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    LastBackupId = table.Column<int>(type: "int", nullable: true),
                    LastBackedUp = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    BackupStatus = table.Column<int>(type: "int", nullable: false),
                    ForcedBackupRequested = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    EnableZipModeTwo = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is the only constraint on Organisations. LastBackupId is a
                    // nullable int with no foreign key, so the database neither checks that it
                    // names an existing Backups row nor clears it when that backup is deleted.
                    // Code reading it must cope with an id that has no matching row.
                    // BackupSchedule is an int and BackupTimespan a double, and neither has a
                    // range check at this level.
                    table.PrimaryKey("PK_Organisations", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Standalone table with no foreign keys. AdminEmailAddress is the only string column
            // in this whole migration declared NOT NULL: any insert or update that leaves it null
            // fails, while every other text column accepts null. SmtpPort is a nullable int, so an
            // unset port is stored as NULL, which is distinct from 0. The schema places no limit
            // on how many rows this table holds.
            migrationBuilder.CreateTable(
                name: "Settings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Username = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AdminPassword = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsConfigured = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SmtpServer = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SmtpPort = table.Column<int>(type: "int", nullable: true),
                    SmtpUsername = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SmtpPassword = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SmtpFromEmailAddress = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    VersionNo = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SmtpUseAuthentication = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SerialNo = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Licence = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LicenceSalt = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LicenceeName = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LicenceeCompany = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LicenceeEmailAddresss = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DatabaseModelUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    AdminEmailAddress = table.Column<string>(type: "longtext", nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Registered = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    LicenceExpiry = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    LoggingLevel = table.Column<int>(type: "int", nullable: false),
                    LicenceType = table.Column<int>(type: "int", nullable: false),
                    EnablePreviwFeatures = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    // The identity key is the only constraint on Settings, so the database does
                    // not enforce uniqueness of Username, SerialNo or any other column.
                    table.PrimaryKey("PK_Settings", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // First dependent table. It is created only after Organisations exists, so its foreign
            // key below can be declared in the same CREATE TABLE statement. OrganisationId is a
            // required int. ProjectId is longtext here, so the project is named by free text
            // rather than by a key into Projects, and the database does not check it against that
            // table.
            migrationBuilder.CreateTable(
                name: "AvailableFeeds",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    OrganisationId = table.Column<int>(type: "int", nullable: false),
                    ProjectId = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ProjectName = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Url = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    RemoteID = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true)
                },
                constraints: table =>
                {
                    // The primary key is on the identity Id. The index that serves OrganisationId
                    // lookups is created separately, after all tables exist.
                    table.PrimaryKey("PK_AvailableFeeds", x => x.Id);
                    // Cascade means that deleting an Organisations row makes MySQL delete every
                    // AvailableFeeds row with a matching OrganisationId as part of the same
                    // statement. For example, deleting organisation 3 removes all rows whose
                    // OrganisationId is 3. Inserting a row whose OrganisationId names no
                    // organisation fails.
                    table.ForeignKey(
                        name: "FK_AvailableFeeds_Organisations_OrganisationId",
                        column: x => x.OrganisationId,
                        principalTable: "Organisations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // One row per backup run of an organisation. StartTime is required while EndTime and
            // Duration may be null, so a row is valid before its end is known. Duration uses MySQL
            // time(6), whose range is roughly plus or minus 838 hours, so a TimeSpan longer than
            // about 34.9 days, such as 40 days, does not fit. The seven count columns are required
            // ints and have no default declared here.
            migrationBuilder.CreateTable(
                name: "Backups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Status = table.Column<int>(type: "int", nullable: false),
                    OrganisationId = table.Column<int>(type: "int", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    StartTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time(6)", nullable: true),
                    ProjectCount = table.Column<int>(type: "int", nullable: false),
                    RepoCount = table.Column<int>(type: "int", nullable: false),
                    BranchCount = table.Column<int>(type: "int", nullable: false),
                    WorkItemsCount = table.Column<int>(type: "int", nullable: false),
                    ArtifactCount = table.Column<int>(type: "int", nullable: false),
                    WikiCount = table.Column<int>(type: "int", nullable: false),
                    PipelineCount = table.Column<int>(type: "int", nullable: false),
                    Reason = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // ProjectBackups and FeedBackups both reference this key, so Backups must
                    // exist before either of them is created.
                    table.PrimaryKey("PK_Backups", x => x.Id);
                    // Cascade: deleting an Organisations row also deletes that organisation's
                    // Backups rows. The foreign keys from ProjectBackups and FeedBackups to
                    // Backups then apply to those deletions in turn.
                    table.ForeignKey(
                        name: "FK_Backups_Organisations_OrganisationId",
                        column: x => x.OrganisationId,
                        principalTable: "Organisations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Feeds of an organisation, with a FeedType int and an IsProjectFeed flag. The link to
            // a project is held as ProjectRemoteId and ProjectName text, not as a foreign key, so
            // no database check ties a feed to a Projects row.
            migrationBuilder.CreateTable(
                name: "Feeds",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    OrganisationId = table.Column<int>(type: "int", nullable: false),
                    FeedType = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Url = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsProjectFeed = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    ProjectRemoteId = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ProjectName = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    RemoteID = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true)
                },
                constraints: table =>
                {
                    // No table references Feeds. FeedBackups and FeedArtifactBackups hang off
                    // Backups and FeedBackups instead, so a feed backup record is not linked to a
                    // Feeds row by key.
                    table.PrimaryKey("PK_Feeds", x => x.Id);
                    // Cascade: an organisation's Feeds rows are deleted together with it, and an
                    // insert naming a missing OrganisationId is rejected.
                    table.ForeignKey(
                        name: "FK_Feeds_Organisations_OrganisationId",
                        column: x => x.OrganisationId,
                        principalTable: "Organisations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Projects of an organisation, keyed locally by the identity Id. RemoteId is a
            // required Guid in the same char(36) ascii_general_ci form as EventLog.Id. RemoteId
            // has no unique index, so this schema does not enforce one row per remote project, not
            // even within one organisation. Exclude is a required flag stored as tinyint(1).
            migrationBuilder.CreateTable(
                name: "Projects",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    RemoteState = table.Column<int>(type: "int", nullable: false),
                    RemoteId = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    OrganisationId = table.Column<int>(type: "int", nullable: false),
                    Exclude = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    Url = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Abbreviation = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // Pipelines, Repositories, Wikis and WorkItemTypes all point at this key. That
                    // is why those four tables are created after Projects and dropped before it.
                    table.PrimaryKey("PK_Projects", x => x.Id);
                    // Cascade: deleting an organisation deletes its Projects, and each deleted
                    // project cascades into the four tables that reference Projects, then from
                    // Repositories into Branches. Deleting organisation 7 therefore also clears
                    // every branch of every repository in its projects.
                    table.ForeignKey(
                        name: "FK_Projects_Organisations_OrganisationId",
                        column: x => x.OrganisationId,
                        principalTable: "Organisations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Per-project record inside one backup run, tied to Backups through BackupId. Its
            // RemoteId is a Guid like Projects.RemoteId, but no key leads to Projects. A project
            // backup row is therefore unaffected when the matching project row is deleted. The
            // counts are required ints, and the time columns follow the same pattern as Backups:
            // StartTime required, EndTime and Duration nullable.
            migrationBuilder.CreateTable(
                name: "ProjectBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    BackupId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    RemoteId = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    ProjectLocation = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Status = table.Column<int>(type: "int", nullable: false),
                    StartTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time(6)", nullable: true),
                    Reason = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    RepoCount = table.Column<int>(type: "int", nullable: false),
                    WorkItemCount = table.Column<int>(type: "int", nullable: false),
                    ArtifactCount = table.Column<int>(type: "int", nullable: false),
                    BranchCount = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Three foreign keys target this key: from RepoBackups, WorkItemBackups and
                    // FeedBackups. Each of them uses a column named ProjectId, so that column
                    // holds a ProjectBackups.Id, not a Projects.Id.
                    table.PrimaryKey("PK_ProjectBackups", x => x.Id);
                    // Cascade: deleting a Backups row deletes its ProjectBackups rows, and an
                    // insert whose BackupId names no backup is rejected.
                    table.ForeignKey(
                        name: "FK_ProjectBackups_Backups_BackupId",
                        column: x => x.BackupId,
                        principalTable: "Backups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Pipelines under a project. Projects, Repositories and Wikis use a Guid RemoteId, but
            // RemoteId here is a required int. IsReleasePipeline and BuildType are separate
            // columns with no constraint linking their values.
            migrationBuilder.CreateTable(
                name: "Pipelines",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    RemoteId = table.Column<int>(type: "int", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    IsReleasePipeline = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    BuildType = table.Column<int>(type: "int", nullable: false),
                    Exclude = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is on the identity Id, and ProjectId lookups use the
                    // separate index created later in Up. No table references Pipelines.
                    table.PrimaryKey("PK_Pipelines", x => x.Id);
                    // Cascade: pipelines are deleted with their project, and through Projects also
                    // with their organisation.
                    table.ForeignKey(
                        name: "FK_Pipelines_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Repositories under a project. Branches references this table, so it sits between
            // Projects and Branches in both the create order and the drop order. LastBackedup is
            // nullable, so a repository with no recorded backup holds NULL there.
            // DefaultBranchName is plain text with no key to any Branches row.
            migrationBuilder.CreateTable(
                name: "Repositories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    RemoteId = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Type = table.Column<int>(type: "int", nullable: false),
                    LastBackedup = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Exclude = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    DefaultBranchName = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Url = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    WebUrl = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // Branches.RepositoryId points at this key, so each branch row belongs to
                    // exactly one repository row.
                    table.PrimaryKey("PK_Repositories", x => x.Id);
                    // Cascade: deleting a project deletes its repositories, and each deleted
                    // repository then deletes its Branches rows.
                    table.ForeignKey(
                        name: "FK_Repositories_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Wikis under a project, with a required Guid RemoteId and an int Type. No table
            // references Wikis, so in Down it only needs to be dropped before Projects.
            migrationBuilder.CreateTable(
                name: "Wikis",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    RemoteId = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Url = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Type = table.Column<int>(type: "int", nullable: false),
                    Exclude = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key on the identity Id is the only key on Wikis apart from the
                    // foreign key below.
                    table.PrimaryKey("PK_Wikis", x => x.Id);
                    // Cascade: a project's wikis are removed with it, and an insert naming a
                    // missing ProjectId fails.
                    table.ForeignKey(
                        name: "FK_Wikis_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Work-item type records per project. IsDisabled and Exclude are two separate required
            // flags. XmlForm is longtext, so a form definition of any size fits, and Color is free
            // text with no format check.
            migrationBuilder.CreateTable(
                name: "WorkItemTypes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Color = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsDisabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Exclude = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    XmlForm = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Url = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // The primary key is on the identity Id. Nothing references WorkItemTypes, and
                    // WorkItemBackups stores its Type as text rather than as a key into this
                    // table.
                    table.PrimaryKey("PK_WorkItemTypes", x => x.Id);
                    // Cascade: a project's work-item types are deleted with it.
                    table.ForeignKey(
                        name: "FK_WorkItemTypes_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Per-feed record of a backup run, with two parents. BackupId is required and must
            // match a Backups row. ProjectId is nullable and, when set, must match a
            // ProjectBackups row. Both parents must therefore exist before this table is created.
            // A NULL ProjectId leaves the row tied only to its run.
            migrationBuilder.CreateTable(
                name: "FeedBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    BackupId = table.Column<int>(type: "int", nullable: false),
                    ProjectId = table.Column<int>(type: "int", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    FeedType = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    RemoteUrl = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    RemoteId = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    StartTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time(6)", nullable: true),
                    Reason = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ArtifactCount = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // FeedArtifactBackups.FeedId points at this key, so artifact rows belong to a
                    // feed backup record, not to a Feeds row.
                    table.PrimaryKey("PK_FeedBackups", x => x.Id);
                    // Cascade: deleting a Backups row deletes the FeedBackups rows whose BackupId
                    // matches it.
                    table.ForeignKey(
                        name: "FK_FeedBackups_Backups_BackupId",
                        column: x => x.BackupId,
                        principalTable: "Backups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // No onDelete is passed here, so MigrationBuilder's default of
                    // ReferentialAction.NoAction applies, and InnoDB enforces that like RESTRICT.
                    // A ProjectBackups row cannot be deleted while any FeedBackups row still names
                    // it in ProjectId, so those rows must be deleted or set to NULL first. A
                    // non-null ProjectId matching no ProjectBackups.Id is rejected, while NULL is
                    // accepted.
                    table.ForeignKey(
                        name: "FK_FeedBackups_ProjectBackups_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "ProjectBackups",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Per-repository record inside a project backup. ProjectId is required and references
            // ProjectBackups.Id, so for a repository recorded under project backup 12 the column
            // holds 12, whatever the project's own id is. RemoteId is longtext here, unlike the
            // Guid RemoteId of Repositories, so the database accepts any text in it.
            migrationBuilder.CreateTable(
                name: "RepoBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    RemoteId = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Type = table.Column<int>(type: "int", nullable: false),
                    StorageMode = table.Column<int>(type: "int", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    StartTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time(6)", nullable: true),
                    Reason = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BranchCount = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // RepoBranchBackups.RepoId points at this key, so branch backup rows hang off
                    // a repository backup record.
                    table.PrimaryKey("PK_RepoBackups", x => x.Id);
                    // Cascade: deleting a ProjectBackups row deletes its RepoBackups rows, and
                    // those deletions cascade on into RepoBranchBackups.
                    table.ForeignKey(
                        name: "FK_RepoBackups_ProjectBackups_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "ProjectBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Per-work-item record inside a project backup, where ProjectId again holds a
            // ProjectBackups.Id. Type, Category and State are text here rather than ints.
            // JsonValue and Description are longtext, so the schema imposes no size limit.
            // AttachmentsCount is a required int.
            migrationBuilder.CreateTable(
                name: "WorkItemBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    RemoteId = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Title = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Type = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Category = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    State = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Reason = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    JsonValue = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    FileName = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    StartTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time(6)", nullable: true),
                    AttachmentsCount = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // WorkItemAttachmentBackups.WorkItemId points at this key, so attachment rows
                    // belong to a work-item backup record.
                    table.PrimaryKey("PK_WorkItemBackups", x => x.Id);
                    // Cascade: deleting a ProjectBackups row deletes its WorkItemBackups rows, and
                    // through them their attachment rows.
                    table.ForeignKey(
                        name: "FK_WorkItemBackups_ProjectBackups_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "ProjectBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Branches and tags of a repository share this one table and are told apart by the
            // required IsTag flag. CurrentCommitId is free text, and the schema checks neither its
            // format nor its length.
            migrationBuilder.CreateTable(
                name: "Branches",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    RepositoryId = table.Column<int>(type: "int", nullable: false),
                    CurrentCommitId = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    IsTag = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Url = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // The primary key is on the identity Id. Nothing references Branches, so it is
                    // among the first tables dropped in Down.
                    table.PrimaryKey("PK_Branches", x => x.Id);
                    // Cascade: a repository's Branches rows are deleted with it, and through
                    // Repositories and Projects also with the organisation.
                    table.ForeignKey(
                        name: "FK_Branches_Repositories_RepositoryId",
                        column: x => x.RepositoryId,
                        principalTable: "Repositories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Per-package record of a feed backup. FeedId references FeedBackups.Id, not Feeds.Id,
            // so it names one feed within one backup run. PackageName and Version are separate
            // nullable text columns, and the schema enforces no uniqueness across them.
            migrationBuilder.CreateTable(
                name: "FeedArtifactBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    FeedId = table.Column<int>(type: "int", nullable: false),
                    Status = table.Column<int>(type: "int", nullable: false),
                    FileName = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    StartTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time(6)", nullable: true),
                    Reason = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PackageName = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Version = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // The primary key is on the identity Id. No table references
                    // FeedArtifactBackups.
                    table.PrimaryKey("PK_FeedArtifactBackups", x => x.Id);
                    // Cascade: deleting a FeedBackups row deletes its artifact rows, so deleting a
                    // whole Backups row reaches them through FeedBackups.
                    table.ForeignKey(
                        name: "FK_FeedArtifactBackups_FeedBackups_FeedId",
                        column: x => x.FeedId,
                        principalTable: "FeedBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Per-branch record of a repository backup, where RepoId references RepoBackups.Id.
            // IsTag mirrors the Branches flag, so tags and branches share this table too. CommitId
            // and Filename are nullable text.
            migrationBuilder.CreateTable(
                name: "RepoBranchBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    RepoId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CommitId = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Filename = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    StartTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time(6)", nullable: true),
                    Reason = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsTag = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Url = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // The primary key is on the identity Id. No table references
                    // RepoBranchBackups, so it can be dropped early in Down.
                    table.PrimaryKey("PK_RepoBranchBackups", x => x.Id);
                    // Cascade: deleting a RepoBackups row deletes its branch backup rows.
                    table.ForeignKey(
                        name: "FK_RepoBranchBackups_RepoBackups_RepoId",
                        column: x => x.RepoId,
                        principalTable: "RepoBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Sits at the bottom of the chain Organisations, Backups, ProjectBackups,
            // WorkItemBackups, WorkItemAttachmentBackups. It is created last in Up because its
            // parent WorkItemBackups must already exist. RemoteId is nullable text and Type a
            // required int.
            migrationBuilder.CreateTable(
                name: "WorkItemAttachmentBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    WorkItemId = table.Column<int>(type: "int", nullable: false),
                    RemoteId = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Type = table.Column<int>(type: "int", nullable: false),
                    FileName = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    StartTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time(6)", nullable: true),
                    Reason = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // The primary key is on the identity Id. No table references this one.
                    table.PrimaryKey("PK_WorkItemAttachmentBackups", x => x.Id);
                    // Cascade: deleting a WorkItemBackups row deletes its attachment rows.
                    table.ForeignKey(
                        name: "FK_WorkItemAttachmentBackups_WorkItemBackups_WorkItemId",
                        column: x => x.WorkItemId,
                        principalTable: "WorkItemBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Indexes are added only after every table exists. Each of the seventeen CreateIndex
            // calls covers one foreign-key column, one per foreign key declared above. This one
            // serves lookups of AvailableFeeds by OrganisationId and the search for child rows
            // when an organisation is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_AvailableFeeds_OrganisationId",
                table: "AvailableFeeds",
                column: "OrganisationId");

            // Lets MySQL find an organisation's backup runs, and the rows to cascade on delete,
            // without scanning Backups.
            migrationBuilder.CreateIndex(
                name: "IX_Backups_OrganisationId",
                table: "Backups",
                column: "OrganisationId");

            // Serves lookups of branches by repository and the cascade when a repository is
            // deleted.
            migrationBuilder.CreateIndex(
                name: "IX_Branches_RepositoryId",
                table: "Branches",
                column: "RepositoryId");

            // FeedId here holds a FeedBackups.Id, so this index serves lookups of artifacts per
            // feed backup record.
            migrationBuilder.CreateIndex(
                name: "IX_FeedArtifactBackups_FeedId",
                table: "FeedArtifactBackups",
                column: "FeedId");

            // FeedBackups gets two indexes, one for each of its foreign keys. This one serves
            // lookups by backup run.
            migrationBuilder.CreateIndex(
                name: "IX_FeedBackups_BackupId",
                table: "FeedBackups",
                column: "BackupId");

            // Serves the nullable ProjectBackups link. InnoDB indexes also hold rows whose key is
            // NULL, so unlinked feed backups are stored in this index too.
            migrationBuilder.CreateIndex(
                name: "IX_FeedBackups_ProjectId",
                table: "FeedBackups",
                column: "ProjectId");

            // Serves lookups of an organisation's feeds and the cascade on organisation delete.
            migrationBuilder.CreateIndex(
                name: "IX_Feeds_OrganisationId",
                table: "Feeds",
                column: "OrganisationId");

            // Serves lookups of a project's pipelines and the cascade on project delete.
            migrationBuilder.CreateIndex(
                name: "IX_Pipelines_ProjectId",
                table: "Pipelines",
                column: "ProjectId");

            // Serves lookups of project backups per backup run.
            migrationBuilder.CreateIndex(
                name: "IX_ProjectBackups_BackupId",
                table: "ProjectBackups",
                column: "BackupId");

            // Serves lookups of an organisation's projects, the starting point for the cascade
            // down to Pipelines, Repositories, Wikis, WorkItemTypes and Branches.
            migrationBuilder.CreateIndex(
                name: "IX_Projects_OrganisationId",
                table: "Projects",
                column: "OrganisationId");

            // The indexed ProjectId holds ProjectBackups ids, not Projects ids.
            migrationBuilder.CreateIndex(
                name: "IX_RepoBackups_ProjectId",
                table: "RepoBackups",
                column: "ProjectId");

            // Serves lookups of branch backups per repository backup record.
            migrationBuilder.CreateIndex(
                name: "IX_RepoBranchBackups_RepoId",
                table: "RepoBranchBackups",
                column: "RepoId");

            // Serves lookups of a project's repositories.
            migrationBuilder.CreateIndex(
                name: "IX_Repositories_ProjectId",
                table: "Repositories",
                column: "ProjectId");

            // Serves lookups of a project's wikis.
            migrationBuilder.CreateIndex(
                name: "IX_Wikis_ProjectId",
                table: "Wikis",
                column: "ProjectId");

            // Serves lookups of attachments per work-item backup record.
            migrationBuilder.CreateIndex(
                name: "IX_WorkItemAttachmentBackups_WorkItemId",
                table: "WorkItemAttachmentBackups",
                column: "WorkItemId");

            // As with RepoBackups, the indexed ProjectId holds ProjectBackups ids.
            migrationBuilder.CreateIndex(
                name: "IX_WorkItemBackups_ProjectId",
                table: "WorkItemBackups",
                column: "ProjectId");

            // The last index of Up. No rows are inserted anywhere in this migration, so every
            // table starts empty, including Settings.
            migrationBuilder.CreateIndex(
                name: "IX_WorkItemTypes_ProjectId",
                table: "WorkItemTypes",
                column: "ProjectId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The drops start with tables that nothing references, so no drop is blocked by a
            // foreign key from a table that still exists. Dropping a table also removes its own
            // indexes and foreign keys, which is why Down needs no DropIndex or DropForeignKey
            // calls.
            migrationBuilder.DropTable(
                name: "AvailableFeeds");

            // Branches goes before Repositories, the table it references.
            migrationBuilder.DropTable(
                name: "Branches");

            // EventLog, Notifications and Settings have no foreign keys at all, so their place in
            // this order does not matter.
            migrationBuilder.DropTable(
                name: "EventLog");

            // FeedArtifactBackups must go before FeedBackups, which it references.
            migrationBuilder.DropTable(
                name: "FeedArtifactBackups");

            // Nothing references Feeds, and it only needs to go before Organisations.
            migrationBuilder.DropTable(
                name: "Feeds");

            migrationBuilder.DropTable(
                name: "Notifications");

            // Pipelines goes before Projects.
            migrationBuilder.DropTable(
                name: "Pipelines");

            // RepoBranchBackups goes before RepoBackups, which it references.
            migrationBuilder.DropTable(
                name: "RepoBranchBackups");

            migrationBuilder.DropTable(
                name: "Settings");

            // Wikis goes before Projects.
            migrationBuilder.DropTable(
                name: "Wikis");

            // Attachments go before WorkItemBackups, which they reference.
            migrationBuilder.DropTable(
                name: "WorkItemAttachmentBackups");

            // WorkItemTypes goes before Projects.
            migrationBuilder.DropTable(
                name: "WorkItemTypes");

            // Repositories can go now that Branches is gone.
            migrationBuilder.DropTable(
                name: "Repositories");

            // FeedBackups comes after FeedArtifactBackups and before both of its parents, Backups
            // and ProjectBackups.
            migrationBuilder.DropTable(
                name: "FeedBackups");

            // RepoBackups can go now that RepoBranchBackups is gone, and it must go before
            // ProjectBackups.
            migrationBuilder.DropTable(
                name: "RepoBackups");

            // WorkItemBackups can go now that its attachments are gone, and it must go before
            // ProjectBackups.
            migrationBuilder.DropTable(
                name: "WorkItemBackups");

            // Projects goes only after Pipelines, Repositories, Wikis and WorkItemTypes, the four
            // tables that reference it.
            migrationBuilder.DropTable(
                name: "Projects");

            // ProjectBackups waits for FeedBackups, RepoBackups and WorkItemBackups, the three
            // tables whose ProjectId pointed at it.
            migrationBuilder.DropTable(
                name: "ProjectBackups");

            // Backups goes after ProjectBackups and FeedBackups, its two dependents.
            migrationBuilder.DropTable(
                name: "Backups");

            // Organisations is dropped last because AvailableFeeds, Backups, Feeds and Projects
            // all referenced it. After this Down has removed every table Up created, but the
            // utf8mb4 database setting applied by Up stays in place.
            migrationBuilder.DropTable(
                name: "Organisations");
        }
    }
}
