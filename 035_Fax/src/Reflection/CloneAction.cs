/*
 * Five per-member clone choices, from Normal through SkipToChildren.
 */
namespace Fax.Reflection
{
    public enum CloneAction
    {
        Normal,
        Skip,
        ForceValue,
        ShallowCopy,
        SkipToChildren
    }
}
