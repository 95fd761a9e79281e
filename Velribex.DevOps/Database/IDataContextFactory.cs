using System;
using Velribex.DevOps.Local;

namespace Velribex.DevOps.Database;

/// <summary>
/// Builds the data context for the connection held in the local settings.
/// </summary>
public interface IDataContextFactory : IDisposable
{
  IDataContext Context { get; }

  LocalSettings Settings { get; }

  IDataContext BuildContext(LocalSettings connectionSettings);
}
