/*
 * Stores a LocalSettings record in a password-protected LiteDB file named settings.db. The file
 * lives in a given folder, the assembly's folder, or a company and product folder under local
 * application data. Each operation opens and disposes its own LiteDatabase, so no connection is
 * kept between calls. Loading creates the file with default settings when it is missing.
 */
using System;
using LiteDB;
using System.Linq;

namespace Velribex.DevOps.Local;

public class LocalStoageProvider : IDisposable
{
    private string _CurrentLocation;

    /// <summary>
    /// Spaces are removed, so the defaults give "Velribex+BrineRel". Changing CompanyName or
    /// ProductName changes the password and makes existing files unreadable.
    /// </summary>
    private string FilePassword = (StorageConfiguration.CompanyName + " + " + StorageConfiguration.ProductName).Trim().Replace(" ", "");

    internal string FileName
    {
        get
        {
            return System.IO.Path.Combine(_CurrentLocation, "settings.db");
        }
    }

    private string ConnectionString
    {
        get
        {
            return "Filename=" + FileName + ";Password=" + FilePassword;
        }
    }

    private LiteDatabase Database
    {
        get
        {
            // Returns a new open database on each access, so callers must dispose it, as the using
            // blocks do.
            return new LiteDatabase(ConnectionString);
        }
    }

    public bool Exists
    {
        get
        {
            if (!System.IO.Directory.Exists(_CurrentLocation))
            {
                return false;
            }

            return System.IO.File.Exists(FileName);
        }
    }

    /// <summary>
    /// The company and product names, the local-config flag and the password are read once here.
    /// Later StorageConfiguration changes only affect providers built afterwards.
    /// </summary>
    public LocalStoageProvider()
    {
        string location = string.Empty;

        if (StorageConfiguration.UseLocalConfig)
        {
            // Uses the folder of the loaded assembly and doesn't create it.
            location = System.IO.Path.GetDirectoryName(typeof(LocalStoageProvider).Assembly.Location);
        }
        else
        {
            // Get the path to our app data
            var appPath = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                StorageConfiguration.CompanyName);

            // Ensure we have our directory.
            appPath = System.IO.Path.Combine(appPath, StorageConfiguration.ProductName);
            if (!System.IO.Directory.Exists(appPath))
            {
                System.IO.Directory.CreateDirectory(appPath);
            }

            location = appPath;
        }

        _CurrentLocation = location;
    }

    public LocalStoageProvider(string storageLocation)
    {
        if (!System.IO.Directory.Exists(storageLocation))
        {
            System.IO.Directory.CreateDirectory(storageLocation);
        }

        _CurrentLocation = storageLocation;
    }

    public LocalSettings LoadSettings()
    {
        LocalSettings settings = null;

        // A missing folder yields defaults without writing a file.
        if (!System.IO.Directory.Exists(_CurrentLocation))
        {
            settings = LocalSettings.Empty;
        }
        else
        {
            if (!System.IO.File.Exists(FileName))
            {
                settings = LocalSettings.Empty;
                // Saving here creates the file, so the next load reads from it.
                SaveSettings(settings);
            }
            else
            {
                using (var db = Database)
                {
                    var col = db.GetCollection<LocalSettings>("Settings");
                    var results = col.FindAll();

                    if (results.Any())
                    {
                        // If several records exist, only the first is returned.
                        settings = results.First();
                    }
                    else
                    {
                        settings = LocalSettings.Empty;
                        // An empty collection gets the default record, so later loads find it.
                        col.Upsert(settings);
                    }
                }
            }
        }

        return settings;
    }

    public void SaveSettings(LocalSettings value)
    {
        using (var db = Database)
        {
            var col = db.GetCollection<LocalSettings>("Settings");
            // Upsert inserts or replaces by Id, so saving an object with an unchanged Id
            // overwrites the stored record.
            col.Upsert(value);
        }
    }

    public void DeleteSettings()
    {
        // Only the file is removed; the folder is kept, and a missing file is not an error.
        if (System.IO.File.Exists(FileName))
        {
            System.IO.File.Delete(FileName);
        }
    }

    public void Dispose()
    {
    }

    public static LocalStoageProvider Build(string location = null)
    {
        // A null, empty or whitespace location falls back to the default location.
        if (!string.IsNullOrWhiteSpace(location)) {
            return new LocalStoageProvider(location);
		}
        else {
            return new LocalStoageProvider();
        }
    }
}
