/*
 * Selects one of four product folders for IProductInfo.GetFolder. Data is 0, so it is the default.
 */
namespace Fax.Configuration
{
    using System;


    [CLSCompliant(true)]
    public enum ProductInfoFolder
    {
        Data,
        Install,
        Bin,
        Settings
    }
}
