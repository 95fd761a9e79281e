/*
 * Loads embedded resources from the assembly that defines the target object's runtime type, not
 * from the calling assembly. A name that lacks the assembly name gets it as a prefix, so in
 * assembly "Velribex.DevOps" the name "Data.sample.json" becomes
 * "Velribex.DevOps.Data.sample.json". A missing resource throws an Exception that names the
 * location tried. LoadResourceString reads the whole stream as text and disposes the reader
 * afterwards.
 */
using System.IO;
using System.Reflection;

namespace Velribex.DevOps.Core.Extensions
{
  public static class ResourceHelperExtension
  {
    public static Stream LoadResourceStream(this object target, string resourceName)
    {
      var assembly = target.GetType().GetTypeInfo().Assembly;
      string location = resourceName;
      var assemblyName = assembly.GetName().Name;

      if (!resourceName.Contains(assemblyName))
      {
        location = $"{assemblyName}.{resourceName}";
      }


      var res = assembly.GetManifestResourceStream(location);

      if (res == null)
      {
        throw new Exception(String.Format("Unable to load resource: {0}", location));
      }

      return res;
    }

    public static IEnumerable<string> GetResourceNames(this object target)
    {
      return target.GetType().GetTypeInfo().Assembly.GetManifestResourceNames();
    }
    public static string LoadResourceString(this object target, string resourceName)
    {
      var stream = LoadResourceStream(target, resourceName);

      var result = string.Empty;
      using (var sr = new StreamReader(stream))
      {
        result = sr.ReadToEnd();
      }

      return result;
    }
  }

}
