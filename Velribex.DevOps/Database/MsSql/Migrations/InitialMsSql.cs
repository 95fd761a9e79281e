/*
 * Creates the SQL Server schema of the backup database for MsSqlDataContext. It covers the live
 * configuration (organisations with their projects, repositories, branches, wikis, pipelines, work
 * item types and feeds), the settings row, two logs, and a history of backup runs split into
 * project, repository, branch, work item, attachment, feed and artifact records. Up creates each
 * table before any table whose foreign key points at it, then indexes every foreign key column.
 * Down drops the tables in the reverse dependency order. All but one foreign key cascade on
 * delete, so removing an organisation removes everything recorded beneath it.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velribex.DevOps.Database.MsSql.Migrations
{
    [DbContext(typeof(MsSqlDataContext))]
    [Migration("20261213225845_InitialMsSql")]
    public partial class InitialMsSql : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // EventLog has no foreign keys, so its place in the order does not matter. Its key is
            // a uniqueidentifier with no identity annotation, so the database generates nothing
            // and each insert must carry its own Guid. LogType stores an enum as an int, and
            // Description is the only optional column.
            migrationBuilder.CreateTable(
                name: "EventLog",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    LogType = table.Column<int>(type: "int", nullable: false),
                    Timestamp = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // SQL Server makes a primary key clustered unless told otherwise, so these
                    // rows are ordered by their Guid values rather than by Timestamp.
                    table.PrimaryKey("PK_EventLog", x => x.Id);
                });

            // Notifications uses an int identity seeded at 1 and stepping by 1, the meaning of the
            // SqlServer:Identity annotation "1, 1". The database assigns Id on insert: the first
            // row gets 1, the next 2, and so on. Most tables below share this pattern, plus a
            // required DateCreated and a nullable LastUpdated.
            migrationBuilder.CreateTable(
                name: "Notifications",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Type = table.Column<int>(type: "int", nullable: false),
                    Subject = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Notifications", x => x.Id);
                });

            // Organisations is the root of every foreign key chain: AvailableFeeds, Backups, Feeds
            // and Projects all reference it, so it is created before them. Its columns hold the
            // connection (Url, PAT, PATExpiry), the schedule (BackupSchedule as an enum int,
            // BackupTimespan as float, which maps to a .NET double, BackupStartTime, NextBackup)
            // and a pair of flags per kind of content (BackupRepos with BackupAllRepos, and so
            // on). They also hold the state of the last run. LastBackupId is a plain nullable int
            // with no foreign key, so the database does not check that it names an existing
            // backup.
            migrationBuilder.CreateTable(
                name: "Organisations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OrganisationType = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Url = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    PAT = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    PATExpiry = table.Column<DateTime>(type: "datetime2", nullable: true),
                    BackupSchedule = table.Column<int>(type: "int", nullable: false),
                    BackupTimespan = table.Column<double>(type: "float", nullable: false),
                    BackupStartTime = table.Column<DateTime>(type: "datetime2", nullable: true),
                    GitBranchMode = table.Column<int>(type: "int", nullable: false),
                    StorageMode = table.Column<int>(type: "int", nullable: false),
                    BackupLocation = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    BackupRepos = table.Column<bool>(type: "bit", nullable: false),
                    BackupAllRepos = table.Column<bool>(type: "bit", nullable: false),
                    BackupRepoTags = table.Column<bool>(type: "bit", nullable: false),
                    BackupArtifacts = table.Column<bool>(type: "bit", nullable: false),
                    BackupAllArtifacts = table.Column<bool>(type: "bit", nullable: false),
                    BackupWorkItems = table.Column<bool>(type: "bit", nullable: false),
                    BackupAllWorkItems = table.Column<bool>(type: "bit", nullable: false),
                    BackupWikis = table.Column<bool>(type: "bit", nullable: false),
                    BackupAllWikis = table.Column<bool>(type: "bit", nullable: false),
                    BackupPipelines = table.Column<bool>(type: "bit", nullable: false),
                    BackupAllPipelines = table.Column<bool>(type: "bit", nullable: false),
                    LastSynced = table.Column<DateTime>(type: "datetime2", nullable: true),
                    NextBackup = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    AutoAddNewProjects = table.Column<bool>(type: "bit", nullable: false),
                    AutoAddNewRepos = table.Column<bool>(type: "bit", nullable: false),
                    AutoAddNewWorkItemTypes = table.Column<bool>(type: "bit", nullable: false),
                    IncludeClosedWorkITems = table.Column<bool>(type: "bit", nullable: false),
                    LastWorkItemSync = table.Column<DateTime>(type: "datetime2", nullable: true),
                    LastBackupId = table.Column<int>(type: "int", nullable: true),
                    LastBackedUp = table.Column<DateTime>(type: "datetime2", nullable: true),
                    BackupStatus = table.Column<int>(type: "int", nullable: false),
                    ForcedBackupRequested = table.Column<bool>(type: "bit", nullable: false),
                    EnableZipModeTwo = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // Only Id is constrained here; no column is unique, so two organisations may
                    // share a Name or a Url.
                    table.PrimaryKey("PK_Organisations", x => x.Id);
                });

            // Settings has no identity: Id is a plain int, so each row's key is whatever the
            // application writes. AdminEmailAddress is the one string column declared not null, so
            // saving a Settings row whose AdminEmailAddress is null is refused by the database,
            // while an empty string is accepted. SmtpPort is a nullable int, matching the dialog's
            // optional port, and LoggingLevel and LicenceType store enums as ints.
            migrationBuilder.CreateTable(
                name: "Settings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false),
                    Username = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    AdminPassword = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsConfigured = table.Column<bool>(type: "bit", nullable: false),
                    SmtpServer = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SmtpPort = table.Column<int>(type: "int", nullable: true),
                    SmtpUsername = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SmtpPassword = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SmtpFromEmailAddress = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    VersionNo = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SmtpUseAuthentication = table.Column<bool>(type: "bit", nullable: false),
                    SerialNo = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Licence = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LicenceSalt = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LicenceeName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LicenceeCompany = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LicenceeEmailAddresss = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DatabaseModelUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    AdminEmailAddress = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Registered = table.Column<bool>(type: "bit", nullable: false),
                    LicenceExpiry = table.Column<DateTime>(type: "datetime2", nullable: true),
                    LoggingLevel = table.Column<int>(type: "int", nullable: false),
                    LicenceType = table.Column<int>(type: "int", nullable: false),
                    Edition = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SerialToken = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LicenceToken = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EnablePreviwFeatures = table.Column<bool>(type: "bit", nullable: false),
                    IsSubscription = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Settings", x => x.Id);
                });

            // AvailableFeeds comes after Organisations because its OrganisationId references that
            // table, and creating a foreign key to a table that does not yet exist fails.
            // ProjectId here is a string and has no foreign key, so a feed's project is recorded
            // by value only.
            migrationBuilder.CreateTable(
                name: "AvailableFeeds",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OrganisationId = table.Column<int>(type: "int", nullable: false),
                    ProjectId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProjectName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Url = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RemoteID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AvailableFeeds", x => x.Id);
                    // Cascade: deleting an organisation deletes its available feeds in the same
                    // statement.
                    table.ForeignKey(
                        name: "FK_AvailableFeeds_Organisations_OrganisationId",
                        column: x => x.OrganisationId,
                        principalTable: "Organisations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Backups holds one row per backup run of an organisation, with a count per kind of
            // content (projects, repos, branches, work items, artifacts, wikis, pipelines) and its
            // timing. Duration uses SQL Server's time type, which holds 00:00:00 up to
            // 23:59:59.9999999, so only a run shorter than 24 hours can be written. For example
            // 01:30:00 fits while one day and two hours does not. Every backup table below stores
            // Duration the same way.
            migrationBuilder.CreateTable(
                name: "Backups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Status = table.Column<int>(type: "int", nullable: false),
                    OrganisationId = table.Column<int>(type: "int", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    StartTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time", nullable: true),
                    ProjectCount = table.Column<int>(type: "int", nullable: false),
                    RepoCount = table.Column<int>(type: "int", nullable: false),
                    BranchCount = table.Column<int>(type: "int", nullable: false),
                    WorkItemsCount = table.Column<int>(type: "int", nullable: false),
                    ArtifactCount = table.Column<int>(type: "int", nullable: false),
                    WikiCount = table.Column<int>(type: "int", nullable: false),
                    PipelineCount = table.Column<int>(type: "int", nullable: false),
                    Reason = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Backups", x => x.Id);
                    // Deleting an organisation cascades to its runs, and from each run on through
                    // ProjectBackups and FeedBackups to every row recorded for it.
                    table.ForeignKey(
                        name: "FK_Backups_Organisations_OrganisationId",
                        column: x => x.OrganisationId,
                        principalTable: "Organisations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Feeds are the artifact feeds kept for an organisation. RemoteID and ProjectRemoteId
            // are strings and ProjectName is a copy, so a project feed is tied to its project by
            // value, not by a foreign key, and deleting a project leaves its feed rows in place.
            migrationBuilder.CreateTable(
                name: "Feeds",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OrganisationId = table.Column<int>(type: "int", nullable: false),
                    FeedType = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Url = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsProjectFeed = table.Column<bool>(type: "bit", nullable: false),
                    ProjectRemoteId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProjectName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RemoteID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Feeds", x => x.Id);
                    // Cascade: an organisation's feeds are deleted with it.
                    table.ForeignKey(
                        name: "FK_Feeds_Organisations_OrganisationId",
                        column: x => x.OrganisationId,
                        principalTable: "Organisations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Projects must exist before Pipelines, Repositories, Wikis and WorkItemTypes, all of
            // which reference it. RemoteId is a required Guid, and Exclude is kept per project
            // just as it is per repository, wiki, pipeline and work item type.
            migrationBuilder.CreateTable(
                name: "Projects",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RemoteState = table.Column<int>(type: "int", nullable: false),
                    RemoteId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    OrganisationId = table.Column<int>(type: "int", nullable: false),
                    Exclude = table.Column<bool>(type: "bit", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Url = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Abbreviation = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Projects", x => x.Id);
                    // Deleting an organisation deletes its projects, and those deletes cascade
                    // again into each project's pipelines, repositories with their branches, wikis
                    // and work item types.
                    table.ForeignKey(
                        name: "FK_Projects_Organisations_OrganisationId",
                        column: x => x.OrganisationId,
                        principalTable: "Organisations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ProjectBackups records one project within a run and follows Backups, its only
            // principal. It copies the project's Name, Description and RemoteId rather than
            // referencing Projects, so a run's history outlives the live project row. Status,
            // times, Reason and counts repeat the run-level pattern for a single project.
            migrationBuilder.CreateTable(
                name: "ProjectBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    BackupId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RemoteId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    ProjectLocation = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    StartTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time", nullable: true),
                    Reason = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RepoCount = table.Column<int>(type: "int", nullable: false),
                    WorkItemCount = table.Column<int>(type: "int", nullable: false),
                    ArtifactCount = table.Column<int>(type: "int", nullable: false),
                    BranchCount = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProjectBackups", x => x.Id);
                    // Cascade: removing a run removes its project records, and through them the
                    // RepoBackups and WorkItemBackups rows beneath.
                    table.ForeignKey(
                        name: "FK_ProjectBackups_Backups_BackupId",
                        column: x => x.BackupId,
                        principalTable: "Backups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Pipelines belong to a project through ProjectId. RemoteId here is an int, unlike the
            // Guid RemoteId of projects, repositories and wikis, so code matching remote pipelines
            // compares integers. BuildType stores an enum as an int.
            migrationBuilder.CreateTable(
                name: "Pipelines",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    RemoteId = table.Column<int>(type: "int", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    IsReleasePipeline = table.Column<bool>(type: "bit", nullable: false),
                    BuildType = table.Column<int>(type: "int", nullable: false),
                    Exclude = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Pipelines", x => x.Id);
                    // Cascade: a project's pipelines are deleted with the project.
                    table.ForeignKey(
                        name: "FK_Pipelines_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Repositories must come before Branches, which reference them. RemoteId is a required
            // Guid. Repositories.RemoteId and RepoBackups.RemoteId have different column types, so
            // a value copied from one to the other has to be converted.
            migrationBuilder.CreateTable(
                name: "Repositories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    RemoteId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Type = table.Column<int>(type: "int", nullable: false),
                    LastBackedup = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Exclude = table.Column<bool>(type: "bit", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DefaultBranchName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Url = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    WebUrl = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Repositories", x => x.Id);
                    // Cascade: deleting a project deletes its repositories, which cascades on to
                    // their branches.
                    table.ForeignKey(
                        name: "FK_Repositories_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Wikis hang off a project like pipelines and repositories; Type stores an enum as an
            // int and Exclude leaves a wiki out per row.
            migrationBuilder.CreateTable(
                name: "Wikis",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    RemoteId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Url = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Type = table.Column<int>(type: "int", nullable: false),
                    Exclude = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Wikis", x => x.Id);
                    // Cascade: a project's wikis go with it.
                    table.ForeignKey(
                        name: "FK_Wikis_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // WorkItemTypes are kept per project. XmlForm, like every string column in this
            // migration, is nvarchar(max), which SQL Server cannot use as an index key. That is
            // why every index below is on an int foreign key column.
            migrationBuilder.CreateTable(
                name: "WorkItemTypes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Color = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsDisabled = table.Column<bool>(type: "bit", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Exclude = table.Column<bool>(type: "bit", nullable: false),
                    XmlForm = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Url = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorkItemTypes", x => x.Id);
                    // Cascade: a project's work item types are deleted with it.
                    table.ForeignKey(
                        name: "FK_WorkItemTypes_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // FeedBackups is the one table with two foreign keys, to Backups and to
            // ProjectBackups, so it is created after both. BackupId always ties a feed backup to
            // its run, while ProjectId is nullable, so a feed that belongs to no project can still
            // be recorded.
            migrationBuilder.CreateTable(
                name: "FeedBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    BackupId = table.Column<int>(type: "int", nullable: false),
                    ProjectId = table.Column<int>(type: "int", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    FeedType = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RemoteUrl = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RemoteId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    StartTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time", nullable: true),
                    Reason = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ArtifactCount = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FeedBackups", x => x.Id);
                    // Cascade from the run: deleting a Backups row deletes all its feed backups
                    // directly, whether or not they carry a ProjectId.
                    table.ForeignKey(
                        name: "FK_FeedBackups_Backups_BackupId",
                        column: x => x.BackupId,
                        principalTable: "Backups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Omitting onDelete gives EF Core's default, NoAction. Deleting a
                    // ProjectBackups row that a FeedBackups row still references is therefore
                    // refused. Making this key cascade too would give SQL Server two cascade paths
                    // from Backups to FeedBackups, one direct and one through ProjectBackups, and
                    // SQL Server rejects such a table when it is created.
                    table.ForeignKey(
                        name: "FK_FeedBackups_ProjectBackups_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "ProjectBackups",
                        principalColumn: "Id");
                });

            // RepoBackups records one repository within a project record of a run. Its ProjectId
            // references ProjectBackups.Id, not Projects.Id, and the same holds for
            // WorkItemBackups below. Name, RemoteId and Type are copies taken at backup time, and
            // StorageMode stores an enum as an int.
            migrationBuilder.CreateTable(
                name: "RepoBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    RemoteId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Type = table.Column<int>(type: "int", nullable: false),
                    StorageMode = table.Column<int>(type: "int", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    StartTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time", nullable: true),
                    Reason = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    BranchCount = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RepoBackups", x => x.Id);
                    // Cascade: deleting a project record of a run deletes its repository records,
                    // and those cascade to their branch records.
                    table.ForeignKey(
                        name: "FK_RepoBackups_ProjectBackups_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "ProjectBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // WorkItemBackups records one work item per project record of a run. Its fields are
            // stored as text alongside JsonValue and FileName, both unbounded strings.
            // AttachmentsCount is a stored number beside the attachment rows, so it is not
            // recomputed from them by the database.
            migrationBuilder.CreateTable(
                name: "WorkItemBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    RemoteId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Title = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Type = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Category = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    State = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Reason = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    JsonValue = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    FileName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    StartTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time", nullable: true),
                    AttachmentsCount = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorkItemBackups", x => x.Id);
                    // Cascade: a project record's work item rows go with it, and they take their
                    // attachment rows along.
                    table.ForeignKey(
                        name: "FK_WorkItemBackups_ProjectBackups_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "ProjectBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Branches come after Repositories, their principal. IsTag lets tags share this table
            // with branches, and CurrentCommitId is kept as a plain string.
            migrationBuilder.CreateTable(
                name: "Branches",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RepositoryId = table.Column<int>(type: "int", nullable: false),
                    CurrentCommitId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    IsTag = table.Column<bool>(type: "bit", nullable: false),
                    Url = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Branches", x => x.Id);
                    // Deleting a repository, or the project or organisation above it, deletes its
                    // branches.
                    table.ForeignKey(
                        name: "FK_Branches_Repositories_RepositoryId",
                        column: x => x.RepositoryId,
                        principalTable: "Repositories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // FeedArtifactBackups records one package version saved from a feed during a run.
            // FeedId references FeedBackups.Id, the feed's record in that run, not Feeds.Id.
            // PackageName and Version are free strings, so the same package and version may appear
            // in many runs.
            migrationBuilder.CreateTable(
                name: "FeedArtifactBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    FeedId = table.Column<int>(type: "int", nullable: false),
                    Status = table.Column<int>(type: "int", nullable: false),
                    FileName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    StartTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time", nullable: true),
                    Reason = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    PackageName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Version = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FeedArtifactBackups", x => x.Id);
                    // Cascade: removing a feed record removes its artifact records.
                    table.ForeignKey(
                        name: "FK_FeedArtifactBackups_FeedBackups_FeedId",
                        column: x => x.FeedId,
                        principalTable: "FeedBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // RepoBranchBackups records one branch or tag (IsTag) of a repository record. RepoId
            // references RepoBackups.Id, so these rows belong to a run rather than to the live
            // Branches table. CommitId and Filename are plain strings.
            migrationBuilder.CreateTable(
                name: "RepoBranchBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    RepoId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CommitId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Filename = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    StartTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time", nullable: true),
                    Reason = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsTag = table.Column<bool>(type: "bit", nullable: false),
                    Url = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RepoBranchBackups", x => x.Id);
                    // Cascade: deleting a repository record deletes its branch records.
                    table.ForeignKey(
                        name: "FK_RepoBranchBackups_RepoBackups_RepoId",
                        column: x => x.RepoId,
                        principalTable: "RepoBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // WorkItemAttachmentBackups is created last because it sits at the bottom of the
            // deepest chain. That chain runs Organisations, Backups, ProjectBackups,
            // WorkItemBackups, then this table, so deleting one organisation cascades four levels
            // down to these rows. Type stores an enum as an int.
            migrationBuilder.CreateTable(
                name: "WorkItemAttachmentBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    WorkItemId = table.Column<int>(type: "int", nullable: false),
                    RemoteId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Type = table.Column<int>(type: "int", nullable: false),
                    FileName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    StartTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time", nullable: true),
                    Reason = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorkItemAttachmentBackups", x => x.Id);
                    // Cascade: a work item record's attachment rows are deleted with it.
                    table.ForeignKey(
                        name: "FK_WorkItemAttachmentBackups_WorkItemBackups_WorkItemId",
                        column: x => x.WorkItemId,
                        principalTable: "WorkItemBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // One non-unique index follows for each foreign key column, since SQL Server does not
            // index foreign key columns by itself. Without them, each cascading delete above and
            // each lookup from a parent to its children would scan the whole child table.
            migrationBuilder.CreateIndex(
                name: "IX_AvailableFeeds_OrganisationId",
                table: "AvailableFeeds",
                column: "OrganisationId");

            migrationBuilder.CreateIndex(
                name: "IX_Backups_OrganisationId",
                table: "Backups",
                column: "OrganisationId");

            migrationBuilder.CreateIndex(
                name: "IX_Branches_RepositoryId",
                table: "Branches",
                column: "RepositoryId");

            migrationBuilder.CreateIndex(
                name: "IX_FeedArtifactBackups_FeedId",
                table: "FeedArtifactBackups",
                column: "FeedId");

            migrationBuilder.CreateIndex(
                name: "IX_FeedBackups_BackupId",
                table: "FeedBackups",
                column: "BackupId");

            // FeedBackups gets a second index for its nullable ProjectId; rows with a null
            // ProjectId are included in it too.
            migrationBuilder.CreateIndex(
                name: "IX_FeedBackups_ProjectId",
                table: "FeedBackups",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_Feeds_OrganisationId",
                table: "Feeds",
                column: "OrganisationId");

            migrationBuilder.CreateIndex(
                name: "IX_Pipelines_ProjectId",
                table: "Pipelines",
                column: "ProjectId");

            // This index serves the cascade from Backups into ProjectBackups, the link most run
            // deletions pass through.
            migrationBuilder.CreateIndex(
                name: "IX_ProjectBackups_BackupId",
                table: "ProjectBackups",
                column: "BackupId");

            migrationBuilder.CreateIndex(
                name: "IX_Projects_OrganisationId",
                table: "Projects",
                column: "OrganisationId");

            migrationBuilder.CreateIndex(
                name: "IX_RepoBackups_ProjectId",
                table: "RepoBackups",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_RepoBranchBackups_RepoId",
                table: "RepoBranchBackups",
                column: "RepoId");

            migrationBuilder.CreateIndex(
                name: "IX_Repositories_ProjectId",
                table: "Repositories",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_Wikis_ProjectId",
                table: "Wikis",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_WorkItemAttachmentBackups_WorkItemId",
                table: "WorkItemAttachmentBackups",
                column: "WorkItemId");

            migrationBuilder.CreateIndex(
                name: "IX_WorkItemBackups_ProjectId",
                table: "WorkItemBackups",
                column: "ProjectId");

            // Last index; like the others it covers one int column, as none of the nvarchar(max)
            // columns can be an index key.
            migrationBuilder.CreateIndex(
                name: "IX_WorkItemTypes_ProjectId",
                table: "WorkItemTypes",
                column: "ProjectId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops every table Up created, each dependent before the table its foreign key
            // points at, because a table still referenced by a foreign key cannot be dropped.
            // Dropping a table also drops its indexes and constraints, so no index is removed
            // separately. Tables with no dependants, such as AvailableFeeds and EventLog, can go
            // first.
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

            // Repositories is dropped only after Branches, the one table that referenced it.
            migrationBuilder.DropTable(
                name: "Repositories");

            migrationBuilder.DropTable(
                name: "FeedBackups");

            migrationBuilder.DropTable(
                name: "RepoBackups");

            migrationBuilder.DropTable(
                name: "WorkItemBackups");

            // Projects follows Pipelines, Repositories, Wikis and WorkItemTypes, all of which
            // referenced it.
            migrationBuilder.DropTable(
                name: "Projects");

            // ProjectBackups follows FeedBackups, RepoBackups and WorkItemBackups; FeedBackups'
            // non-cascading key into it would otherwise block the drop.
            migrationBuilder.DropTable(
                name: "ProjectBackups");

            // Backups goes once both ProjectBackups and FeedBackups, its two dependants, are gone.
            migrationBuilder.DropTable(
                name: "Backups");

            // Organisations is dropped last, as every foreign key chain in this schema starts
            // there.
            migrationBuilder.DropTable(
                name: "Organisations");
        }
    }
}
