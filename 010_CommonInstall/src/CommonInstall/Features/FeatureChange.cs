/*
 * Lists a feature change as Add, Remove or None. None is the zero default.
 */
namespace CommonInstall.Features
{
    public enum FeatureChange
    {
        None,
        Add,
        Remove
    }
}
