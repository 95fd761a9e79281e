/*
 * Converts a licensing Edition to the local ProductEdition by casting its numeric value, with no
 * case for any particular edition.
 */
using Velribex.DevOps.Core.Enums;

namespace Velribex.Common.Activation.BrineRel
{
    public static class EditionHelper
    {
        public static ProductEdition ToLocalEdition(this Edition target)
        {
            // Every edition is passed through unchanged.
            switch (target)
            {
                default: return (ProductEdition)target;
            }
        }
    }
}
