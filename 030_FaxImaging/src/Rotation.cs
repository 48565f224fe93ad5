/*
 * Clockwise quarter-turn rotations, from none up to 270 degrees.
 */
namespace Fax.Imaging
{
    public enum Rotation
    {
        None,
        Clockwise90,
        Clockwise180,
        Clockwise270
    };
}
