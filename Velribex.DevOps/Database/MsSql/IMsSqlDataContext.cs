namespace Velribex.DevOps.Database.MsSql;

/// <summary>
/// Lets callers ask for the SQL Server-backed context rather than any IDataContext.
/// </summary>
public interface IMsSqlDataContext : IDataContext
{
}
