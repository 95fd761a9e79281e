/*
 * Builds the whole SQLite schema for the backup data in one step, and removes it again. EF Core
 * calls Up when this migration is applied and Down when it is reverted. Up creates twenty tables
 * in an order where every table named by a foreign key already exists. It then adds one index for
 * each of the seventeen foreign-key columns. Most tables form a tree under Organisations, joined
 * by cascading deletes: organisations own projects, feeds and backup runs, and each backup run
 * owns its per-project, per-feed, per-repository and per-work-item records. Down drops the tables
 * children first, so no drop leaves a row pointing at a missing table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;


#nullable disable

namespace Velribex.DevOps.Database.Sqlite.Migrations
{
    public partial class InitalSqlite : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // EventLog stands alone with no foreign keys. Its key is a Guid stored as TEXT and has
            // no autoincrement annotation, so every inserted row must already carry its Id, and
            // two rows with the same Guid collide on PK_EventLog. LogType is an integer code.
            // Timestamp is stored as text because SQLite has no native date type.
            migrationBuilder.CreateTable(
                name: "EventLog",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    LogType = table.Column<int>(type: "INTEGER", nullable: false),
                    Timestamp = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The key constraint is named explicitly, so any later change to this key has
                    // to refer to it by exactly this name.
                    table.PrimaryKey("PK_EventLog", x => x.Id);
                });

            // Notifications also has no foreign keys. The Sqlite:Autoincrement annotation makes
            // the provider emit AUTOINCREMENT on the integer key, so SQLite hands out ids that
            // only rise and are never reused after deletes. For example, with rows 1 to 5 present
            // and row 5 deleted, the next insert gets 6, not 5. DateCreated is required, while
            // LastUpdated may be null.
            migrationBuilder.CreateTable(
                name: "Notifications",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Subject = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Id is the only uniqueness rule here, so two notifications with equal Type,
                    // Subject and Description are both stored.
                    table.PrimaryKey("PK_Notifications", x => x.Id);
                });

            // Organisations is the root of the ownership tree: AvailableFeeds, Backups, Feeds and
            // Projects all point here with cascading deletes. Bool flags are stored as INTEGER 0
            // or 1, and BackupSchedule, GitBranchMode, StorageMode and BackupStatus are integer
            // codes. BackupTimespan is a double stored as REAL. None of the non-nullable bool and
            // int columns gets a default in this migration, so an insert must supply each one.
            // LastBackupId is a plain nullable integer with no foreign key, so the database never
            // checks it against Backups.
            migrationBuilder.CreateTable(
                name: "Organisations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    OrganisationType = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Url = table.Column<string>(type: "TEXT", nullable: true),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    PAT = table.Column<string>(type: "TEXT", nullable: true),
                    PATExpiry = table.Column<DateTime>(type: "TEXT", nullable: true),
                    BackupSchedule = table.Column<int>(type: "INTEGER", nullable: false),
                    BackupTimespan = table.Column<double>(type: "REAL", nullable: false),
                    BackupStartTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    GitBranchMode = table.Column<int>(type: "INTEGER", nullable: false),
                    StorageMode = table.Column<int>(type: "INTEGER", nullable: false),
                    BackupLocation = table.Column<string>(type: "TEXT", nullable: true),
                    BackupRepos = table.Column<bool>(type: "INTEGER", nullable: false),
                    BackupAllRepos = table.Column<bool>(type: "INTEGER", nullable: false),
                    BackupRepoTags = table.Column<bool>(type: "INTEGER", nullable: false),
                    BackupArtifacts = table.Column<bool>(type: "INTEGER", nullable: false),
                    BackupAllArtifacts = table.Column<bool>(type: "INTEGER", nullable: false),
                    BackupWorkItems = table.Column<bool>(type: "INTEGER", nullable: false),
                    BackupAllWorkItems = table.Column<bool>(type: "INTEGER", nullable: false),
                    BackupWikis = table.Column<bool>(type: "INTEGER", nullable: false),
                    BackupAllWikis = table.Column<bool>(type: "INTEGER", nullable: false),
                    BackupPipelines = table.Column<bool>(type: "INTEGER", nullable: false),
                    BackupAllPipelines = table.Column<bool>(type: "INTEGER", nullable: false),
                    LastSynced = table.Column<DateTime>(type: "TEXT", nullable: true),
                    NextBackup = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    AutoAddNewProjects = table.Column<bool>(type: "INTEGER", nullable: false),
                    AutoAddNewRepos = table.Column<bool>(type: "INTEGER", nullable: false),
                    AutoAddNewWorkItemTypes = table.Column<bool>(type: "INTEGER", nullable: false),
                    IncludeClosedWorkITems = table.Column<bool>(type: "INTEGER", nullable: false),
                    LastWorkItemSync = table.Column<DateTime>(type: "TEXT", nullable: true),
                    LastBackupId = table.Column<int>(type: "INTEGER", nullable: true),
                    LastBackedUp = table.Column<DateTime>(type: "TEXT", nullable: true),
                    BackupStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    ForcedBackupRequested = table.Column<bool>(type: "INTEGER", nullable: false),
                    EnableZipModeTwo = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // This Id is the principal column for four foreign keys further down. Changing
                    // its type would mean changing OrganisationId in AvailableFeeds, Backups,
                    // Feeds and Projects to match.
                    table.PrimaryKey("PK_Organisations", x => x.Id);
                });

            // Settings has no foreign keys, and nothing in the schema limits it to one row.
            // AdminEmailAddress is the only string column here declared non-nullable, so an insert
            // without it fails with a NOT NULL error. SmtpPort, DatabaseModelUpdated and
            // LicenceExpiry may be null. IsConfigured, Registered, SmtpUseAuthentication,
            // EnablePreviwFeatures and IsSubscription are INTEGER 0 or 1, and LoggingLevel and
            // LicenceType are required integer codes.
            migrationBuilder.CreateTable(
                name: "Settings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Username = table.Column<string>(type: "TEXT", nullable: true),
                    AdminPassword = table.Column<string>(type: "TEXT", nullable: true),
                    IsConfigured = table.Column<bool>(type: "INTEGER", nullable: false),
                    SmtpServer = table.Column<string>(type: "TEXT", nullable: true),
                    SmtpPort = table.Column<int>(type: "INTEGER", nullable: true),
                    SmtpUsername = table.Column<string>(type: "TEXT", nullable: true),
                    SmtpPassword = table.Column<string>(type: "TEXT", nullable: true),
                    SmtpFromEmailAddress = table.Column<string>(type: "TEXT", nullable: true),
                    VersionNo = table.Column<string>(type: "TEXT", nullable: true),
                    SmtpUseAuthentication = table.Column<bool>(type: "INTEGER", nullable: false),
                    SerialNo = table.Column<string>(type: "TEXT", nullable: true),
                    Licence = table.Column<string>(type: "TEXT", nullable: true),
                    LicenceSalt = table.Column<string>(type: "TEXT", nullable: true),
                    LicenceeName = table.Column<string>(type: "TEXT", nullable: true),
                    LicenceeCompany = table.Column<string>(type: "TEXT", nullable: true),
                    LicenceeEmailAddresss = table.Column<string>(type: "TEXT", nullable: true),
                    DatabaseModelUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    AdminEmailAddress = table.Column<string>(type: "TEXT", nullable: false),
                    Registered = table.Column<bool>(type: "INTEGER", nullable: false),
                    LicenceExpiry = table.Column<DateTime>(type: "TEXT", nullable: true),
                    LoggingLevel = table.Column<int>(type: "INTEGER", nullable: false),
                    LicenceType = table.Column<int>(type: "INTEGER", nullable: false),
                    Edition = table.Column<string>(type: "TEXT", nullable: true),
                    SerialToken = table.Column<string>(type: "TEXT", nullable: true),
                    LicenceToken = table.Column<string>(type: "TEXT", nullable: true),
                    EnablePreviwFeatures = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsSubscription = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The autoincrement Id is the only constraint, so the database does not keep
                    // Username, SerialNo or any other column unique.
                    table.PrimaryKey("PK_Settings", x => x.Id);
                });

            // Each AvailableFeeds row belongs to one organisation through OrganisationId. Its
            // ProjectId is TEXT and has no foreign key, unlike the integer ProjectId columns of
            // Pipelines or Repositories. The database therefore never checks it against Projects,
            // and deleting a project leaves these rows in place.
            migrationBuilder.CreateTable(
                name: "AvailableFeeds",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    OrganisationId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<string>(type: "TEXT", nullable: true),
                    ProjectName = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Url = table.Column<string>(type: "TEXT", nullable: true),
                    RemoteID = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AvailableFeeds", x => x.Id);
                    // Cascade means that deleting an Organisations row makes SQLite delete that
                    // organisation's AvailableFeeds rows in the same statement. This happens only
                    // while foreign-key enforcement is on for the connection.
                    table.ForeignKey(
                        name: "FK_AvailableFeeds_Organisations_OrganisationId",
                        column: x => x.OrganisationId,
                        principalTable: "Organisations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Backups holds one row per backup run of an organisation. It has a Status code and a
            // required StartTime, and EndTime and Duration may be null. Duration is a TimeSpan
            // stored as TEXT. Nothing ties it to EndTime minus StartTime: for a run from 10:00 to
            // 10:45, the database accepts any Duration, or none. The seven count columns are
            // required and have no default, so each needs a value on insert, even when it is 0.
            migrationBuilder.CreateTable(
                name: "Backups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    OrganisationId = table.Column<int>(type: "INTEGER", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    StartTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    ProjectCount = table.Column<int>(type: "INTEGER", nullable: false),
                    RepoCount = table.Column<int>(type: "INTEGER", nullable: false),
                    BranchCount = table.Column<int>(type: "INTEGER", nullable: false),
                    WorkItemsCount = table.Column<int>(type: "INTEGER", nullable: false),
                    ArtifactCount = table.Column<int>(type: "INTEGER", nullable: false),
                    WikiCount = table.Column<int>(type: "INTEGER", nullable: false),
                    PipelineCount = table.Column<int>(type: "INTEGER", nullable: false),
                    Reason = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Id here is the parent key for ProjectBackups and FeedBackups, which both
                    // cascade from it.
                    table.PrimaryKey("PK_Backups", x => x.Id);
                    // Deleting an organisation removes its Backups rows, and SQLite keeps
                    // cascading from there. ProjectBackups and FeedBackups go with their Backups
                    // row. RepoBackups and WorkItemBackups go with their ProjectBackups row.
                    // RepoBranchBackups, FeedArtifactBackups and WorkItemAttachmentBackups follow
                    // their own parents.
                    table.ForeignKey(
                        name: "FK_Backups_Organisations_OrganisationId",
                        column: x => x.OrganisationId,
                        principalTable: "Organisations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Feeds are tied to an organisation, not to a project. IsProjectFeed, ProjectRemoteId
            // and ProjectName only record a project as data, with no foreign key to Projects.
            // Deleting a Projects row therefore leaves its feeds in place, and they go only when
            // their organisation is deleted. FeedType is a required integer code.
            migrationBuilder.CreateTable(
                name: "Feeds",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    OrganisationId = table.Column<int>(type: "INTEGER", nullable: false),
                    FeedType = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Url = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    IsProjectFeed = table.Column<bool>(type: "INTEGER", nullable: false),
                    ProjectRemoteId = table.Column<string>(type: "TEXT", nullable: true),
                    ProjectName = table.Column<string>(type: "TEXT", nullable: true),
                    RemoteID = table.Column<string>(type: "TEXT", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Id is the only key, so nothing stops two Feeds rows with the same RemoteID
                    // under one organisation.
                    table.PrimaryKey("PK_Feeds", x => x.Id);
                    // Same cascade as AvailableFeeds: removing the organisation removes its feeds.
                    table.ForeignKey(
                        name: "FK_Feeds_Organisations_OrganisationId",
                        column: x => x.OrganisationId,
                        principalTable: "Organisations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Projects belong to an organisation, and Pipelines, Repositories, Wikis and
            // WorkItemTypes hang off their Id. RemoteId is a required Guid stored as TEXT but is
            // not unique. The same remote project can appear twice, even within one organisation.
            // RemoteState is a required integer code, and Exclude is a 0 or 1 flag.
            migrationBuilder.CreateTable(
                name: "Projects",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    RemoteState = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoteId = table.Column<Guid>(type: "TEXT", nullable: false),
                    OrganisationId = table.Column<int>(type: "INTEGER", nullable: false),
                    Exclude = table.Column<bool>(type: "INTEGER", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Url = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Abbreviation = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The integer Id, not RemoteId, is what the four child tables reference, so
                    // re-importing a project as a new row leaves children attached to the old one.
                    table.PrimaryKey("PK_Projects", x => x.Id);
                    // Deleting an organisation cascades to its projects, and from each project on
                    // to its pipelines, repositories, wikis and work item types.
                    table.ForeignKey(
                        name: "FK_Projects_Organisations_OrganisationId",
                        column: x => x.OrganisationId,
                        principalTable: "Organisations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ProjectBackups records one project within one backup run and is tied to Backups
            // through BackupId, not to Projects. It keeps its own Name, Description and RemoteId,
            // so deleting a Projects row does not touch it. Its Id is the parent key for
            // RepoBackups and WorkItemBackups, and optionally for FeedBackups.
            migrationBuilder.CreateTable(
                name: "ProjectBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    BackupId = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    RemoteId = table.Column<Guid>(type: "TEXT", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ProjectLocation = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    StartTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    Reason = table.Column<string>(type: "TEXT", nullable: true),
                    RepoCount = table.Column<int>(type: "INTEGER", nullable: false),
                    WorkItemCount = table.Column<int>(type: "INTEGER", nullable: false),
                    ArtifactCount = table.Column<int>(type: "INTEGER", nullable: false),
                    BranchCount = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Child tables refer to this Id through columns named ProjectId, even though
                    // they point here rather than at Projects.
                    table.PrimaryKey("PK_ProjectBackups", x => x.Id);
                    // Removing a backup run removes its per-project records and, through them,
                    // their repository and work item records.
                    table.ForeignKey(
                        name: "FK_ProjectBackups_Backups_BackupId",
                        column: x => x.BackupId,
                        principalTable: "Backups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Pipelines hang off Projects. Their RemoteId is a required integer, while Projects,
            // Repositories and Wikis store RemoteId as a Guid in TEXT, so remote ids are not
            // comparable across these tables without conversion. IsReleasePipeline and Exclude are
            // 0 or 1 flags, and BuildType is a required integer code.
            migrationBuilder.CreateTable(
                name: "Pipelines",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoteId = table.Column<int>(type: "INTEGER", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsReleasePipeline = table.Column<bool>(type: "INTEGER", nullable: false),
                    BuildType = table.Column<int>(type: "INTEGER", nullable: false),
                    Exclude = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Only Id is unique, so the same remote pipeline number can be stored twice
                    // for one project.
                    table.PrimaryKey("PK_Pipelines", x => x.Id);
                    // Cascade from Projects: a deleted project takes its pipelines with it.
                    table.ForeignKey(
                        name: "FK_Pipelines_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Repositories belong to a project and are the parent of Branches. RemoteId is a
            // required Guid stored as TEXT. Type is an integer code. LastBackedup,
            // DefaultBranchName, Url and WebUrl may all be null.
            migrationBuilder.CreateTable(
                name: "Repositories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoteId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    LastBackedup = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Exclude = table.Column<bool>(type: "INTEGER", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DefaultBranchName = table.Column<string>(type: "TEXT", nullable: true),
                    Url = table.Column<string>(type: "TEXT", nullable: true),
                    WebUrl = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Branches reference this Id through RepositoryId, so a repository row that is
                    // replaced rather than updated loses its branches to the cascade below.
                    table.PrimaryKey("PK_Repositories", x => x.Id);
                    // This cascade chains with the one on Branches. Deleting one project that has
                    // 3 repositories with 4 branches each removes 1 + 3 + 12 = 16 rows, before
                    // counting its pipelines, wikis and work item types.
                    table.ForeignKey(
                        name: "FK_Repositories_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Wikis belong to a project. RemoteId is a required Guid in TEXT, Type is a required
            // integer code, and Exclude is a 0 or 1 flag.
            migrationBuilder.CreateTable(
                name: "Wikis",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RemoteId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Url = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Exclude = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // As in the other project children, only Id is unique.
                    table.PrimaryKey("PK_Wikis", x => x.Id);
                    // Cascade from Projects removes a project's wikis with it.
                    table.ForeignKey(
                        name: "FK_Wikis_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // WorkItemTypes belong to a project. IsDisabled and Exclude are separate required
            // flags. XmlForm holds a nullable block of text, and Color is free text.
            migrationBuilder.CreateTable(
                name: "WorkItemTypes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Color = table.Column<string>(type: "TEXT", nullable: true),
                    IsDisabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Exclude = table.Column<bool>(type: "INTEGER", nullable: false),
                    XmlForm = table.Column<string>(type: "TEXT", nullable: true),
                    Url = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Only Id is unique, so two types with the same Name may exist for one
                    // project.
                    table.PrimaryKey("PK_WorkItemTypes", x => x.Id);
                    // Cascade from Projects removes a project's work item types with it.
                    table.ForeignKey(
                        name: "FK_WorkItemTypes_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // FeedBackups has two parents. BackupId is required and cascades from Backups.
            // ProjectId is nullable and points at ProjectBackups, not Projects. A null ProjectId
            // passes the foreign-key check because SQLite skips null keys, so a feed record can
            // belong to a run without belonging to any project record. ArtifactCount is required,
            // and the row's FeedArtifactBackups hang off its Id.
            migrationBuilder.CreateTable(
                name: "FeedBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    BackupId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    FeedType = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    RemoteUrl = table.Column<string>(type: "TEXT", nullable: true),
                    RemoteId = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    StartTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    Reason = table.Column<string>(type: "TEXT", nullable: true),
                    ArtifactCount = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Id here is what FeedArtifactBackups.FeedId refers to.
                    table.PrimaryKey("PK_FeedBackups", x => x.Id);
                    // Deleting a backup run removes all its feed records, whether or not they are
                    // linked to a project record.
                    table.ForeignKey(
                        name: "FK_FeedBackups_Backups_BackupId",
                        column: x => x.BackupId,
                        principalTable: "Backups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // No onDelete is passed, so MigrationBuilder uses ReferentialAction.NoAction.
                    // Deleting a ProjectBackups row on its own while a FeedBackups row still
                    // points at it is refused when foreign keys are enforced. Deleting their
                    // shared Backups row instead removes both through their cascades in one
                    // statement.
                    table.ForeignKey(
                        name: "FK_FeedBackups_ProjectBackups_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "ProjectBackups",
                        principalColumn: "Id");
                });

            // RepoBackups records one repository within a project backup. Its ProjectId holds a
            // ProjectBackups Id, not a Projects Id, as the foreign key below shows. RemoteId is
            // nullable TEXT here, while Repositories uses a required Guid. StorageMode is kept per
            // repository record, and BranchCount is required.
            migrationBuilder.CreateTable(
                name: "RepoBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoteId = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    StorageMode = table.Column<int>(type: "INTEGER", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    StartTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    Reason = table.Column<string>(type: "TEXT", nullable: true),
                    BranchCount = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Id here is what RepoBranchBackups.RepoId refers to.
                    table.PrimaryKey("PK_RepoBackups", x => x.Id);
                    // Deleting a project backup removes its repository records, and through them
                    // their branch records.
                    table.ForeignKey(
                        name: "FK_RepoBackups_ProjectBackups_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "ProjectBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // WorkItemBackups records one work item within a project backup, again with ProjectId
            // pointing at ProjectBackups. Type, Category and State are free TEXT here, whereas
            // Type is an integer in most other tables. JsonValue and FileName may be null.
            // AttachmentsCount is required, and the attachment rows hang off Id.
            migrationBuilder.CreateTable(
                name: "WorkItemBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoteId = table.Column<string>(type: "TEXT", nullable: true),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<string>(type: "TEXT", nullable: true),
                    Category = table.Column<string>(type: "TEXT", nullable: true),
                    State = table.Column<string>(type: "TEXT", nullable: true),
                    Reason = table.Column<string>(type: "TEXT", nullable: true),
                    JsonValue = table.Column<string>(type: "TEXT", nullable: true),
                    FileName = table.Column<string>(type: "TEXT", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    StartTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    AttachmentsCount = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Id here is what WorkItemAttachmentBackups.WorkItemId refers to.
                    table.PrimaryKey("PK_WorkItemBackups", x => x.Id);
                    // Cascade from ProjectBackups removes a project record's work item records.
                    table.ForeignKey(
                        name: "FK_WorkItemBackups_ProjectBackups_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "ProjectBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Branches belong to a repository, and tags share the table, told apart by the IsTag
            // flag. Nothing makes RepositoryId and Name unique together, so the same branch or tag
            // name can be stored twice for one repository. CurrentCommitId and Url may be null.
            migrationBuilder.CreateTable(
                name: "Branches",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    RepositoryId = table.Column<int>(type: "INTEGER", nullable: false),
                    CurrentCommitId = table.Column<string>(type: "TEXT", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsTag = table.Column<bool>(type: "INTEGER", nullable: false),
                    Url = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Only Id is unique here.
                    table.PrimaryKey("PK_Branches", x => x.Id);
                    // Deleting a repository removes its branches and tags.
                    table.ForeignKey(
                        name: "FK_Branches_Repositories_RepositoryId",
                        column: x => x.RepositoryId,
                        principalTable: "Repositories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // FeedArtifactBackups records one package file within a feed backup. Its FeedId holds
            // a FeedBackups Id, not a Feeds Id. PackageName, Version and FileName are nullable
            // text, and Duration is a TimeSpan stored as TEXT.
            migrationBuilder.CreateTable(
                name: "FeedArtifactBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FeedId = table.Column<int>(type: "INTEGER", nullable: false),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    FileName = table.Column<string>(type: "TEXT", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    StartTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    Reason = table.Column<string>(type: "TEXT", nullable: true),
                    PackageName = table.Column<string>(type: "TEXT", nullable: true),
                    Version = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Only Id is unique, so the same PackageName and Version can be recorded twice
                    // for one feed backup.
                    table.PrimaryKey("PK_FeedArtifactBackups", x => x.Id);
                    // Deleting a feed backup, directly or through its backup run, removes its
                    // artifact records.
                    table.ForeignKey(
                        name: "FK_FeedArtifactBackups_FeedBackups_FeedId",
                        column: x => x.FeedId,
                        principalTable: "FeedBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // RepoBranchBackups records one branch or tag within a repository backup. RepoId holds
            // a RepoBackups Id, not a Repositories Id. CommitId, Filename and Url may be null, and
            // IsTag is a required flag.
            migrationBuilder.CreateTable(
                name: "RepoBranchBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RepoId = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    CommitId = table.Column<string>(type: "TEXT", nullable: true),
                    Filename = table.Column<string>(type: "TEXT", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    StartTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    Reason = table.Column<string>(type: "TEXT", nullable: true),
                    IsTag = table.Column<bool>(type: "INTEGER", nullable: false),
                    Url = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Only Id is unique here.
                    table.PrimaryKey("PK_RepoBranchBackups", x => x.Id);
                    // Cascade from RepoBackups: the chain from an organisation reaches this table
                    // in four steps, Organisations, Backups, ProjectBackups, RepoBackups.
                    table.ForeignKey(
                        name: "FK_RepoBranchBackups_RepoBackups_RepoId",
                        column: x => x.RepoId,
                        principalTable: "RepoBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // WorkItemAttachmentBackups records one attachment of a work item backup. WorkItemId
            // holds a WorkItemBackups Id. Type is a required integer code, and RemoteId and
            // FileName may be null.
            migrationBuilder.CreateTable(
                name: "WorkItemAttachmentBackups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    WorkItemId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoteId = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    FileName = table.Column<string>(type: "TEXT", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    StartTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    Reason = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Only Id is unique here.
                    table.PrimaryKey("PK_WorkItemAttachmentBackups", x => x.Id);
                    // This is one of the deepest points of the cascade tree. Deleting an
                    // organisation reaches these rows through Backups, ProjectBackups and
                    // WorkItemBackups.
                    table.ForeignKey(
                        name: "FK_WorkItemAttachmentBackups_WorkItemBackups_WorkItemId",
                        column: x => x.WorkItemId,
                        principalTable: "WorkItemBackups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The indexes are created only after every table exists. SQLite does not index
            // foreign-key columns on its own, so each index lets lookups by parent, and the child
            // scans SQLite runs during a cascading delete, avoid reading the whole table. None of
            // them is unique, so any number of children per parent is allowed.
            migrationBuilder.CreateIndex(
                name: "IX_AvailableFeeds_OrganisationId",
                table: "AvailableFeeds",
                column: "OrganisationId");

            // Speeds listing an organisation's backup runs and cascading an organisation delete
            // into Backups.
            migrationBuilder.CreateIndex(
                name: "IX_Backups_OrganisationId",
                table: "Backups",
                column: "OrganisationId");

            // Used when loading a repository's branches and when a repository delete cascades into
            // them.
            migrationBuilder.CreateIndex(
                name: "IX_Branches_RepositoryId",
                table: "Branches",
                column: "RepositoryId");

            // Covers the lookup from a feed backup to its artifact records.
            migrationBuilder.CreateIndex(
                name: "IX_FeedArtifactBackups_FeedId",
                table: "FeedArtifactBackups",
                column: "FeedId");

            // Covers the cascade from a backup run into its feed records.
            migrationBuilder.CreateIndex(
                name: "IX_FeedBackups_BackupId",
                table: "FeedBackups",
                column: "BackupId");

            // Also serves the NoAction check, which must find any FeedBackups rows still pointing
            // at a ProjectBackups row before that row can go. Null ProjectId values are indexed
            // too but never match.
            migrationBuilder.CreateIndex(
                name: "IX_FeedBackups_ProjectId",
                table: "FeedBackups",
                column: "ProjectId");

            // Serves listing an organisation's feeds.
            migrationBuilder.CreateIndex(
                name: "IX_Feeds_OrganisationId",
                table: "Feeds",
                column: "OrganisationId");

            // Serves listing a project's pipelines.
            migrationBuilder.CreateIndex(
                name: "IX_Pipelines_ProjectId",
                table: "Pipelines",
                column: "ProjectId");

            // Serves finding the project records of one backup run.
            migrationBuilder.CreateIndex(
                name: "IX_ProjectBackups_BackupId",
                table: "ProjectBackups",
                column: "BackupId");

            // Serves listing an organisation's projects, and the first step of an organisation's
            // cascade.
            migrationBuilder.CreateIndex(
                name: "IX_Projects_OrganisationId",
                table: "Projects",
                column: "OrganisationId");

            // Indexes the ProjectBackups reference of repository records.
            migrationBuilder.CreateIndex(
                name: "IX_RepoBackups_ProjectId",
                table: "RepoBackups",
                column: "ProjectId");

            // Serves finding branch records of one repository backup.
            migrationBuilder.CreateIndex(
                name: "IX_RepoBranchBackups_RepoId",
                table: "RepoBranchBackups",
                column: "RepoId");

            // Serves listing a project's repositories.
            migrationBuilder.CreateIndex(
                name: "IX_Repositories_ProjectId",
                table: "Repositories",
                column: "ProjectId");

            // Serves listing a project's wikis.
            migrationBuilder.CreateIndex(
                name: "IX_Wikis_ProjectId",
                table: "Wikis",
                column: "ProjectId");

            // Serves finding attachment records of one work item backup.
            migrationBuilder.CreateIndex(
                name: "IX_WorkItemAttachmentBackups_WorkItemId",
                table: "WorkItemAttachmentBackups",
                column: "WorkItemId");

            // Indexes the ProjectBackups reference of work item records.
            migrationBuilder.CreateIndex(
                name: "IX_WorkItemBackups_ProjectId",
                table: "WorkItemBackups",
                column: "ProjectId");

            // Serves listing a project's work item types, and is the last of the seventeen
            // indexes, one per foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_WorkItemTypes_ProjectId",
                table: "WorkItemTypes",
                column: "ProjectId");
        }

        /// <summary>
        /// Down undoes Up by dropping all twenty tables, which deletes all their data. SQLite drops
        /// a table's indexes with the table, so no DropIndex calls are needed. Each table is
        /// dropped only after every table whose foreign keys point at it, and Organisations goes
        /// last.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // AvailableFeeds depends only on Organisations and nothing points at it, so it can go
            // first.
            migrationBuilder.DropTable(
                name: "AvailableFeeds");

            // Branches must go before Repositories, its parent.
            migrationBuilder.DropTable(
                name: "Branches");

            // EventLog has no links either way, so its place in this order does not matter.
            migrationBuilder.DropTable(
                name: "EventLog");

            // FeedArtifactBackups goes before FeedBackups, which it references.
            migrationBuilder.DropTable(
                name: "FeedArtifactBackups");

            // Feeds depends only on Organisations, so it can go at any point before that.
            migrationBuilder.DropTable(
                name: "Feeds");

            // Notifications has no foreign keys.
            migrationBuilder.DropTable(
                name: "Notifications");

            // Pipelines is one of the four tables that must be gone before Projects.
            migrationBuilder.DropTable(
                name: "Pipelines");

            // RepoBranchBackups must go before RepoBackups.
            migrationBuilder.DropTable(
                name: "RepoBranchBackups");

            // Settings has no foreign keys.
            migrationBuilder.DropTable(
                name: "Settings");

            // Wikis, another child of Projects, goes before it.
            migrationBuilder.DropTable(
                name: "Wikis");

            // WorkItemAttachmentBackups must go before WorkItemBackups.
            migrationBuilder.DropTable(
                name: "WorkItemAttachmentBackups");

            // WorkItemTypes is the last child of Projects to be dropped.
            migrationBuilder.DropTable(
                name: "WorkItemTypes");

            // Repositories is free to drop now that Branches is gone.
            migrationBuilder.DropTable(
                name: "Repositories");

            // FeedBackups goes after FeedArtifactBackups and before both of its parents,
            // ProjectBackups and Backups.
            migrationBuilder.DropTable(
                name: "FeedBackups");

            // RepoBackups goes after RepoBranchBackups and before ProjectBackups.
            migrationBuilder.DropTable(
                name: "RepoBackups");

            // WorkItemBackups goes after its attachments and before ProjectBackups.
            migrationBuilder.DropTable(
                name: "WorkItemBackups");

            // Projects goes after Pipelines, Repositories, Wikis and WorkItemTypes, all of which
            // reference it.
            migrationBuilder.DropTable(
                name: "Projects");

            // ProjectBackups goes after FeedBackups, RepoBackups and WorkItemBackups, all of which
            // reference it.
            migrationBuilder.DropTable(
                name: "ProjectBackups");

            // Backups goes after ProjectBackups and FeedBackups.
            migrationBuilder.DropTable(
                name: "Backups");

            // Organisations goes last because AvailableFeeds, Backups, Feeds and Projects all
            // reference it.
            migrationBuilder.DropTable(
                name: "Organisations");
        }
    }
}
