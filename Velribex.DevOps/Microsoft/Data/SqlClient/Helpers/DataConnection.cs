using System;
using System.Threading.Tasks;

namespace Microsoft.Data.SqlClient.Helpers;

public static class DataConnection
{
  /// <summary>
  /// Opens and closes a connection within the timeout; false when it cannot be opened, unless
  /// throwOnError asks for the failure itself.
  /// </summary>
  public static async Task<bool> CanConnectAsync(string connectionString, int timeoutSeconds, bool throwOnError)
  {
    var builder = new SqlConnectionStringBuilder(connectionString) { ConnectTimeout = timeoutSeconds };
    try
    {
      await using var connection = new SqlConnection(builder.ConnectionString);
      await connection.OpenAsync();
      return true;
    }
    catch (Exception) when (!throwOnError)
    {
      return false;
    }
  }
}
