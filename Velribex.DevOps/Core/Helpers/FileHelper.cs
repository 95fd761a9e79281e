/*
 * Deletes a directory tree. It first resets the attributes of the root and of every nested file
 * and folder to Normal, so read-only entries do not block the recursive delete.
 */
using System.IO;

namespace Velribex.DevOps.Core.Helpers
{
  public static class FileHelper
  {
        public static void ForceDeleteDirectory(string path)
        {
            var directory = new DirectoryInfo(path) { Attributes = FileAttributes.Normal };

            foreach (var info in directory.GetFileSystemInfos("*", SearchOption.AllDirectories))
            {
                info.Attributes = FileAttributes.Normal;
            }

            directory.Delete(true);


        }
        
  }
}
