/*
 * Product editions; Invalid is the first value and so the default.
 */
namespace Velribex.DevOps.Core.Enums
{
    public enum ProductEdition
    {
        Invalid,
        Unregistered,
        Standard,
        Professional,
        Enterprise,
        Free
    }
}
