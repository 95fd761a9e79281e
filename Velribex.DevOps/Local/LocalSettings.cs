/*
 * Holds one stored record of connection, admin and output settings, and checks whether enough
 * connection details are filled in to connect.
 */
using Velribex.DevOps.Local.Enums;

namespace Velribex.DevOps.Local;

public class LocalSettings
{
    public int Id { get; set; }

    public string Server { get; set; }

    public string Username { get; set; }

    public string Password { get; set; }

    public string Database { get; set; }

    public int? PortNumber { get; set; }

    public bool TrustedConnection { get; set; }

    public ConnectionType ConnectionType { get; set; } = ConnectionType.Microsoft_Sql_Server;

    public string AdminUsername { get; set; }

    public string AdminPassword { get; set; }

    public bool AdminRemember { get; set; } = false;

    public string OutputFolder { get; set; }

    public bool HasConnectionDetails
    {
        get
        {
            if (string.IsNullOrWhiteSpace(Server) || string.IsNullOrWhiteSpace(Database))
            {
                return false;
            }

            // A trusted connection needs no credentials. With Server "s", Database "d",
            // TrustedConnection true and a blank Username, the result is true; with
            // TrustedConnection false, the same values give false.
            if (!TrustedConnection)
            {
                if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(Password))
                {
                    return false;
                }
            }

            return true;
        }
    }

    public static LocalSettings Empty
    {
        get
        {
            // Id 1 is the key that LiteDB upserts by, so later saves replace this one record.
            return new LocalSettings()
            {
                Id = 1,
                ConnectionType = ConnectionType.Microsoft_Sql_Server
            };
        }
    }

    public int HttpPort { get; set; }

    public int HttpsPort { get; set; }

	public bool NotifiedAboutInstallingService { get; set; } = false;

	public LocalSettings Duplicate()
    {
        // A shallow copy, but every member is a value type or string, so edits to the copy don't
        // reach the original.
        return (LocalSettings)MemberwiseClone();
    }
}
