/*
 * Lists four server features: Asp, AspDotNet, IsapiExt and DotNet30.
 */
namespace Fax.Configuration
{
    public enum WindowsServerFeature
    {
        Asp,
        AspDotNet,
        IsapiExt,
        DotNet30
    }
}
