/*
 * Personal access token states; None is the first value and so the default.
 */
namespace Velribex.DevOps.Core.Enums
{
    public enum PATStatus
    {
        None,
        Expiring,
        Expired,
        Ok,
        Invalid
    }
}
