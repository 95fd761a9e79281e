/*
 * Marker interface that puts SQLite data contexts under the general data-context contract.
 */
using Velribex.DevOps.Local;

namespace Velribex.DevOps.Database.Sqlite;

public interface ISqlieDataContext : IDataContext {
}
