/*
 * Members carry implicit values 0 to 3, so order matters.
 */
namespace Velribex.DevOps.Local.Enums;

public enum ConnectionType
{
    Microsoft_Sql_Server,
    MySql,
    Sqlite,
    Unknown
}
