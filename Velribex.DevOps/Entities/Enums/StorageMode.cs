/*
 * How backed-up content is stored: zipped or as git.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum StorageMode
    {
        Zip,
        Git
    }
}
