namespace Console.Enums;

/// <summary>
/// The actions of an organisation's action menu.
/// </summary>
public enum OrgAction
{
    QueueBackup,
    ForceFullWorkItemBackup
}
