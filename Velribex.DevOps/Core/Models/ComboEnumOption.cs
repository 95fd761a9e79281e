/*
 * Pairs a display name with an enum value; the ToOptions helpers build lists of these.
 */
using System;

namespace Velribex.DevOps.Core.Models
{
  public class ComboEnumOption<T>
      where T : Enum
  {
    public string DisplayName { get; set; }
    public T? Value { get; set; }
  }
}
