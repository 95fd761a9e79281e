using NuGet.Versioning;
namespace Velribex.DevOps.Service.Helpers { 
internal class NugetVersionHelper
{
    public static string CleanVersionNumber(string version)
    {
        // Standardizes the versions the same way that nuget does
        return NuGetVersion.Parse(version).ToNormalizedString();
    }
} 
} 
