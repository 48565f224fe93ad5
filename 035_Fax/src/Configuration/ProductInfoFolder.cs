/*
 * Lists the four folders that IProductInfo.GetFolder can be asked for.
 */
using System;

namespace Fax.Configuration
{
    [CLSCompliant(true)]
    public enum ProductInfoFolder
    {
        Data,
        Install,
        Bin,
        Settings
    }
}
