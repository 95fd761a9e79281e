/*
 * Licence kinds: a standard licence or a trial.
 */
namespace Velribex.DevOps.Entities.Enums
{
    public enum LicenceType
    {
        Standard,
        Trial
    }
}
