/*
 * Licence value type that pairs a product edition with an optional licensee name.
 */
using Velribex.DevOps.Core.Enums;

namespace Velribex.DevOps.Core.Models
{
  public struct LicenceDetails
  {
    public ProductEdition Edition { get; set; }
    public string? Licencee { get; set; }
  }
}
