/*
 * Drives the organisation sync and backup paths of the service's host against the local DevOps
 * server that DevOpsData starts, then checks the stored rows and the files written. Each test
 * builds a fresh host and organisation through AddOrganisationAsync and runs SyncAsync to store
 * projects, repositories, branches, work item types, feeds, pipelines and wikis. Backup tests sync
 * first, because the backup works from that stored structure. Refusals come from a "denied" file
 * in the server's folder; its text names the area to refuse, such as "wit", "git" or "packaging".
 * Deleting the file lifts the refusal.
 */
using System.IO.Compression;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Velribex.DevOps.Core.Enums;
using Velribex.DevOps.Database;
using Velribex.DevOps.Entities;
using Velribex.DevOps.Entities.Enums;
using Velribex.DevOps.Local;
using Velribex.DevOps.Logic;
using Velribex.DevOps.Logic.Contracts;
using Velribex.DevOps.Service.Contracts;
using Microsoft.VisualStudio.Services.Common;

namespace RainyDay.Tests;

/// <summary>
/// This class joins the non-parallel collection because every test here replaces the process-wide
/// ServiceHost and the XDG_DATA_HOME variable.
/// </summary>
[Collection("Service")]
public class DevOpsTests
{
    /// <summary>
    /// The service's host on a new SQLite database with preview features on, and the stand-in
    /// server's organisation added as the console adds it, with every backup option set.
    /// </summary>
    private static async Task<Organisation> AddOrganisationAsync(DevOpsData data, Action<Organisation> change = null)
    {
        // Each call builds a new host on a fresh settings folder and SQLite database, so no rows
        // from an earlier test are seen.
        await ServiceHarness.ConfigureAsync(TestDatabases.Sqlite());
        using (var settingsRepository = ServiceHost.GetRequiredService<ISettingsRepository>())
        {
            var settings = await settingsRepository.FindAsync();
            settings.EnablePreviwFeatures = true;
            await settingsRepository.AddOrUpdateAsync(settings);
        }
        var organisation = new Organisation
        {
            Name = "Contoso", Url = data.OrganisationUrl, PAT = DevOpsData.Pat, OrganisationType = OrganisationType.DevOpsServer, Enabled = true,
            BackupRepos = true, BackupAllRepos = true, BackupRepoTags = true, BackupWorkItems = true, BackupAllWorkItems = true,
            BackupArtifacts = true, BackupAllArtifacts = true, BackupPipelines = true, BackupWikis = true, StorageMode = StorageMode.Zip
        };
        // This lets a test override the defaults, such as the storage mode or branch mode, before
        // the organisation is first saved, so the stored row already carries them.
        change?.Invoke(organisation);
        using var organisations = ServiceHost.GetRequiredService<IOrganisationRepository>();
        await organisations.AddAsync(organisation);
        return organisation;
    }

    /// <summary>
    /// Runs one structure sync for the stored organisation and returns its error messages. An empty
    /// list means every area was read.
    /// </summary>
    private static async Task<List<string>> SyncAsync(Organisation organisation)
    {
        using var sync = ServiceHost.GetRequiredService<ISyncOrganisationTask>();
        return await sync.UpdateStructureAsync(organisation.Id);
    }

    /// <summary>
    /// Runs a backup in the order the service uses: start a backup record, back up the organisation
    /// under that id, refresh the counts, then mark it complete. It returns the id and the
    /// organisation's output folder.
    /// </summary>
    private static async Task<(int backupId, string folder)> BackupAsync(Organisation organisation)
    {
        var backups = ServiceHost.GetRequiredService<IBackupManager>();
        int backupId = await backups.StartBackupAsync(organisation);
        using (var task = ServiceHost.GetRequiredService<IOrganisationBackupManager>())
        {
            var result = await task.BackupAsync(organisation, backupId, ProductEdition.Enterprise);
            // A failed backup fails the test and shows every collected error, one per line.
            Assert.True(result.Success, string.Join("\n", result.Errors));
        }
        // The statistics are updated before completion, so the record's counts are in place when
        // it is marked Completed.
        await backups.UpdateStatisticsAsync(backupId);
        await backups.CompleteBackupAsync(backupId);
        // The folder is the organisation's name under the configured output folder, which
        // ConfigureAsync points inside the test's own home folder.
        return (backupId, Path.Combine(ServiceHost.GetRequiredService<IConfigurationHelper>().Settings.OutputFolder, organisation.Name));
    }

    [Fact]
    public async Task Sync_stores_the_structure_cleans_up_and_reports_refusals()
    {
        // await using disposes the server when the test ends, even when an assertion fails.
        await using var data = await DevOpsData.StartAsync();
        var organisation = await AddOrganisationAsync(data);

        // A first sync against a fully readable server returns no errors.
        Assert.Empty(await SyncAsync(organisation));
        Assert.Equal(new[] { "Alpha", "Beta" }, await ServiceHarness.QueryAsync(c => c.Projects.OrderBy(x => x.Name).Select(x => x.Name).ToListAsync()));
        Assert.Equal(new[] { "app", "tools" }, await ServiceHarness.QueryAsync(c => c.Repositories.OrderBy(x => x.Name).Select(x => x.Name).ToListAsync()));
        Assert.Equal(new[] { "develop", "feature/login", "main" }, await ServiceHarness.QueryAsync(c => c.Branches.Where(x => x.Repository.Name == "app").OrderBy(x => x.Name).Select(x => x.Name).ToListAsync()));
        Assert.Equal(new[] { "Bug", "Task" }, await ServiceHarness.QueryAsync(c => c.WorkItemTypes.OrderBy(x => x.Name).Select(x => x.Name).ToListAsync()));
        Assert.Equal(new[] { "alpha-feed", "shared" }, await ServiceHarness.QueryAsync(c => c.AvailableFeeds.OrderBy(x => x.Name).Select(x => x.Name).ToListAsync()));
        // A pipeline's display name adds its kind in brackets; for example, the YAML build "ci"
        // shows as "ci - (Build Yaml)". The ordering is applied in memory after the rows are
        // loaded.
        Assert.Equal(new[] { "ci - (Build Yaml)", "deploy - (Release)", "legacy - (Build Classic)" }, (await ServiceHarness.QueryAsync(c => c.Pipelines.ToListAsync())).Select(x => x.DisplayName).Order());
        Assert.Equal("Alpha.wiki", (await ServiceHarness.QueryAsync(c => c.Wikis.SingleAsync())).Name);

        // With the tools repository gone from the server and work items denied, the next sync
        // drops the missing repository and reports the refusal.
        Directory.Delete(Path.Combine(data.Folder, "projects/Beta/repos/tools.git"), true);
        File.WriteAllText(Path.Combine(data.Folder, "denied"), "wit");
        var errors = await SyncAsync(organisation);
        Assert.Equal(new[] { "app" }, await ServiceHarness.QueryAsync(c => c.Repositories.Select(x => x.Name).ToListAsync()));
        // One denied area skips the rest of that area and leaves the stored types as they were.
        Assert.Equal(new[] { "Work Items for project: Alpha - Permission Denied - Work Items - Read" }, errors);
        Assert.Equal(2, await ServiceHarness.QueryAsync(c => c.WorkItemTypes.CountAsync()));

        // A denied repository list is reported and the rest of the sync still runs.
        File.WriteAllText(Path.Combine(data.Folder, "denied"), "git");
        Assert.Equal(new[] { "Repositories: Permission Denied - Code - Read" }, await SyncAsync(organisation));
        Assert.Equal(new[] { "app" }, await ServiceHarness.QueryAsync(c => c.Repositories.Select(x => x.Name).ToListAsync()));
        // Deleting the file lifts every refusal for the rest of this test.
        File.Delete(Path.Combine(data.Folder, "denied"));

        using (var organisations = ServiceHost.GetRequiredService<IOrganisationRepository>())
        {
            var stored = await organisations.FindAsync(organisation.Id);
            // The token is changed on the stored row, which the next sync reads, so that sync
            // fails on authentication.
            stored.PAT = "wrong";
            await organisations.UpdateAsync(stored);
        }
        errors = await SyncAsync(organisation);
        // Both the 401 error and the empty project list are reported, yet the stored project count
        // stays at two, so a failed listing deletes no projects.
        Assert.Contains(errors, x => x.StartsWith("401"));
        Assert.Contains("No projects were found", errors);
        Assert.Equal(2, await ServiceHarness.QueryAsync(c => c.Projects.CountAsync()));

        // Saving an organisation under another one's name or Url is refused.
        using (var organisations = ServiceHost.GetRequiredService<IOrganisationRepository>())
        {
            // This organisation's Url is never contacted here; only its name and Url matter for
            // the uniqueness checks.
            await organisations.AddAsync(new Organisation { Name = "Fabrikam", Url = "http://127.0.0.1:1/fabrikam", PAT = "pat" });
            var other = await organisations.FindAsync("Fabrikam", "http://127.0.0.1:1/fabrikam");
            other.Name = "Contoso";
            Assert.Equal("The Name is already in use", (await Assert.ThrowsAsync<Exception>(() => organisations.UpdateAsync(other))).Message);
            // copy is never added, and its name is unused; updating it with the first
            // organisation's Url is refused by the Url check.
            var copy = new Organisation { Name = "Northwind", Url = data.OrganisationUrl, PAT = "pat" };
            Assert.Equal("The Url is already in use", (await Assert.ThrowsAsync<Exception>(() => organisations.UpdateAsync(copy))).Message);
        }
    }

    [Fact]
    public async Task Backup_in_zip_mode_writes_branches_tags_work_items_and_packages_with_records()
    {
        await using var data = await DevOpsData.StartAsync();
        var organisation = await AddOrganisationAsync(data);
        // The backup reads the synced structure, so the sync must succeed first.
        Assert.Empty(await SyncAsync(organisation));

        var (backupId, folder) = await BackupAsync(organisation);

        var repo = Path.Combine(folder, "Projects/Alpha/Repos/app");
        // Each branch is zipped under its name plus a suffix, hence the wildcard. develop's
        // archive holds develop.txt and main's does not, so each zip holds only its own branch.
        using (var develop = ZipFile.OpenRead(Directory.GetFiles(repo, "develop_*.zip").Single()))
            Assert.Contains(develop.Entries, x => x.FullName == "develop.txt");
        using (var main = ZipFile.OpenRead(Directory.GetFiles(repo, "main_*.zip").Single()))
            Assert.DoesNotContain(main.Entries, x => x.FullName == "develop.txt");
        // Tags go under a tags folder, and a slash in a branch or tag name becomes subfolders. For
        // example, feature/login gives feature/login_*.zip, and release/2.0 gives
        // tags/release/2.0_*.zip.
        Assert.Single(Directory.GetFiles(Path.Combine(repo, "tags"), "v1.0_*.zip"));
        Assert.Single(Directory.GetFiles(Path.Combine(repo, "feature"), "login_*.zip"));
        Assert.Single(Directory.GetFiles(Path.Combine(repo, "tags/release"), "2.0_*.zip"));
        Assert.Single(Directory.GetFiles(Path.Combine(folder, "Projects/Beta/Repos/tools"), "main_*.zip"));

        var workItem = Path.Combine(folder, "Projects/Alpha/WorkItems/1");
        // Work item 1 is saved as JSON and its attachment as a text file, both named from the item
        // id and the same stamp. Item 2 gets no folder at all.
        Assert.Contains("Crash on start", File.ReadAllText(Path.Combine(workItem, "1_020126_100000.json")));
        Assert.Equal("stack trace", File.ReadAllText(Path.Combine(workItem, "1_020126_100000_log.txt")));
        Assert.False(Directory.Exists(Path.Combine(folder, "Projects/Alpha/WorkItems/2")));

        // Organisation-wide feeds go under Artifacts and project feeds under the project's own
        // Artifacts folder. Every package version is kept, which gives two files for Shared.Pkg.
        Assert.Equal("shared 1.1.0", File.ReadAllText(Path.Combine(folder, "Artifacts/shared/Shared.Pkg.1.1.0.nupkg")));
        Assert.True(File.Exists(Path.Combine(folder, "Artifacts/shared/Shared.Pkg.1.0.0.nupkg")));
        Assert.Equal("alpha package", File.ReadAllText(Path.Combine(folder, "Projects/Alpha/Artifacts/alpha-feed/Alpha.Lib.1.0.0.nupkg")));

        var backup = await ServiceHarness.QueryAsync(c => c.Backups.Include(x => x.Projects).Include(x => x.Feeds).SingleAsync(x => x.Id == backupId));
        Assert.Equal(BackupStatus.Completed, backup.Status);
        // The six branches are the archives checked above: five for app (develop, main,
        // feature/login and the two tags) and one for tools. The three packages are the two
        // Shared.Pkg versions plus Alpha.Lib.
        Assert.Equal((2, 2, 6, 1, 3), (backup.ProjectCount, backup.RepoCount, backup.BranchCount, backup.WorkItemsCount, backup.ArtifactCount));
        Assert.All(backup.Projects, x => Assert.Equal(BackupStatus.Completed, x.Status));
        Assert.All(backup.Feeds, x => Assert.Equal(BackupStatus.Completed, x.Status));
        Assert.All(await ServiceHarness.QueryAsync(c => c.RepoBranchBackups.ToListAsync()), x => Assert.Equal(BackupStatus.Completed, x.Status));
        Assert.Equal(BackupStatus.Completed, (await ServiceHarness.QueryAsync(c => c.WorkItemAttachmentBackups.SingleAsync())).Status);
        var stored = await ServiceHarness.QueryAsync(c => c.Organisations.SingleAsync());
        Assert.Equal(BackupStatus.Completed, stored.BackupStatus);
        // The next run asks only for work items changed since this run.
        Assert.NotNull(stored.LastWorkItemSync);

        // Feeds that cannot be listed give one error, not one for each feed step.
        File.WriteAllText(Path.Combine(data.Folder, "denied"), "packaging");
        // The backup manager runs directly under a new backup id, without completing it, only to
        // count the errors when packaging is denied.
        using (var task = ServiceHost.GetRequiredService<IOrganisationBackupManager>())
        {
            var result = await task.BackupAsync(organisation, await ServiceHost.GetRequiredService<IBackupManager>().StartBackupAsync(organisation), ProductEdition.Enterprise);
            Assert.Single(result.Errors);
        }
    }

    /// <summary>
    /// Each branch mode gives a different layout: a folder per branch under branches, or one
    /// checkout in code with tags under tags. present and alsoPresent each name one file that the
    /// layout must contain.
    /// </summary>
    [Theory]
    [InlineData(GitBranchMode.Store_Branches_In_A_Seperate_Folder, "branches/develop/develop.txt", "branches/main/readme.md")]
    [InlineData(GitBranchMode.Checkout_All_Branches, "code/develop.txt", "tags/v1.0/readme.md")]
    [InlineData(GitBranchMode.Default_Branch_Only, "code/readme.md", "tags/v1.0/readme.md")]
    public async Task Backup_in_git_mode_clones_by_branch_mode(GitBranchMode mode, string present, string alsoPresent)
    {
        await using var data = await DevOpsData.StartAsync();
        // Work items and artifacts are turned off so that only repositories are backed up.
        var organisation = await AddOrganisationAsync(data, x => { x.StorageMode = StorageMode.Git; x.GitBranchMode = mode; x.BackupWorkItems = false; x.BackupArtifacts = false; });
        Assert.Empty(await SyncAsync(organisation));

        var (_, folder) = await BackupAsync(organisation);

        var repo = Path.Combine(folder, "Projects/Alpha/Repos/app");
        Assert.True(File.Exists(Path.Combine(repo, present)), present);
        Assert.True(File.Exists(Path.Combine(repo, alsoPresent)), alsoPresent);
        // Default_Branch_Only must not check out develop.txt, which the zip test shows exists only
        // on develop.
        if (mode == GitBranchMode.Default_Branch_Only)
            Assert.False(File.Exists(Path.Combine(repo, "code/develop.txt")));
    }

    [Fact]
    public async Task Console_connection_test_needs_a_url_and_an_accepted_token()
    {
        await using var data = await DevOpsData.StartAsync();
        // No settings are passed, so the host is built without a database for this connection
        // test.
        await ServiceHarness.ConfigureAsync();
        var factory = ServiceHost.GetRequiredService<IDevOpsProviderFactory>();

        await factory.TestConnectionAsync(OrganisationType.DevOpsServer, data.OrganisationUrl, DevOpsData.Pat);
        // A URL of only whitespace counts as missing and is refused with a plain Exception.
        Assert.Equal("You must enter a URL", (await Assert.ThrowsAsync<Exception>(() => factory.TestConnectionAsync(OrganisationType.DevOpsServer, " ", DevOpsData.Pat))).Message);
        // A token the server rejects surfaces as VssUnauthorizedException from the Azure DevOps
        // client library.
        await Assert.ThrowsAsync<VssUnauthorizedException>(() => factory.TestConnectionAsync(OrganisationType.DevOpsServer, data.OrganisationUrl, "wrong"));
    }
}
