/*
 * Keeps one LocalSettings instance in memory alongside the settings.db file that
 * LocalStoageProvider reads and writes. Each storage call builds a fresh provider from the
 * optional location override. Both constructors load at once, so StorageConfiguration must be set
 * before either runs.
 */
using System;
using Velribex.DevOps.Local.Enums;

namespace Velribex.DevOps.Local;

public interface IConfigurationHelper
{
	public bool Exists { get; }

	public string FilePath { get; }

	public bool HasConnectionString { get; }

	public LocalSettings Settings { get; }

	public void CopyTo(string filePath);

	public void Delete();

	public void Load();

	public void Reset();

	public void SyncronizeSettings();

	public void Update(LocalSettings settings);
}

public class ConfigurationHelper : IConfigurationHelper, IDisposable
{
    private string _locationOverride;
    private LocalSettings _settings;

    public LocalSettings Settings
    {
        get	{
            // After Dispose clears the cache, the next read reloads from storage.
            if (_settings is null) {
							_settings = LoadConfig();
						}
			return _settings;
		}
    }

    public bool HasConnectionString
    {
        get
        {
            return Settings.HasConnectionDetails;
        }
    }

    public bool Exists
    {
        get
        {
            return Provider.Exists;
        }
    }

    public string FilePath
    {
        get
        {
            return Provider.FileName;
        }
    }

    /// <summary>
    /// Rebuilt on every access, so with no override it rereads StorageConfiguration each time and
    /// may create the folder.
    /// </summary>
    private LocalStoageProvider Provider
    {
        get
        {
            return LocalStoageProvider.Build(_locationOverride);
        }
    }

    public ConfigurationHelper()
    {
        _settings = LoadConfig();
    }

    public ConfigurationHelper(string location)
    {
        _locationOverride = location;
        _settings = LoadConfig();
    }

    public void Load()
    {
        _settings = LoadConfig();
    }

    private LocalSettings LoadConfig()
    {
        return Provider.LoadSettings();
    }

    public void SyncronizeSettings()
    {
        Provider.SaveSettings(_settings);
    }

    public void Update(LocalSettings settings)
    {
        // The save runs before the cache is replaced, so a failed save leaves the old settings in
        // memory.
        Provider.SaveSettings(settings);
        _settings = settings;
    }

    public void Reset()
    {
        Provider.DeleteSettings();
        // Loading after the delete writes a fresh Empty record, so the file exists again.
        _settings = LoadConfig();
    }

    public void Delete()
    {
        // Only the file goes; the cached settings stay until Load or Reset.
        Provider.DeleteSettings();
    }

    public void Dispose()
    {
        _settings = null;
    }

    public void CopyTo(string filePath)
    {
        // Overwrites any existing target file.
        System.IO.File.Copy(Provider.FileName, filePath, true);
    }
}
