/*
 * Supplies a KeyValidator subclass with three fixed KeyByteSet entries and takes its product name
 * from ProductConstants.
 */
using AppSoftware.LicenceEngine.Common;
using LicenceBootstrap;

namespace Velribex.Common.KeyValidator.BrineRel; 

public class BrineRelKeyValidator: KeyValidator {
    public override KeyByteSet[] KeySet { 
        // Builds a new array on each read.
        get => new KeyByteSet[] {
            new KeyByteSet(1, 101, 72, 13), 
            new KeyByteSet(5, 97, 9, 211), 
            new KeyByteSet(7, 163, 85, 38), 
        }; 
    }

    public override string ProductName => ProductConstants.GetProductName();
}
