namespace Velribex.DevOps.Database.MySql {
	/// <summary>
	/// Lets callers ask for the MySQL-backed context rather than any IDataContext.
	/// </summary>
	public interface IMySqlDataContext : IDataContext {
	}
}
