/*
 * Holds process-wide names and a flag that decide where settings are stored and which file
 * password is used. They are read each time a provider is built.
 */
namespace Velribex.DevOps.Local;

public static class StorageConfiguration
{
    public static string CompanyName { get; set; } = "Velribex";

    public static string ProductName { get; set; } = "RainyDay Backup";

    public static bool UseLocalConfig { get; set; } = false;

    public static void SetCompanyAndProduct(string companyName, string productName, bool useLocalConfig = false)
    {
        CompanyName = companyName;
        ProductName = productName;
        UseLocalConfig = useLocalConfig;
    }
}
