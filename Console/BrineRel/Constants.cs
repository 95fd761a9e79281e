namespace BrineRel;

/// <summary>
/// CompanyName and ProductName are passed to StorageConfiguration.SetCompanyAndProduct at startup.
/// </summary>
public class Constants
{
    public const string ProductName = "RainyDay Backup Desktop";
    public const string CompanyName = "Velribex";
    public const string Description = "DevOps backup solution";
    public const string UpdateUrl = "https://updates.example/updates/rdb?component=desktop";
    public const string ProductWebUrl = "https://vendor.example";
    public const string SupportWebUrl = "https://vendor.example";
    public const string DocumentationWebUrl = "https://vendor.example";
    public const string Telephone = "+44 (0)1632 960000";
    public const string Email = "info@vendor.example";
    public const string SupportEmail = "support@vendor.example";
    public const string Copyright = "Copyright © 2021 Velribex";

}
