/*
 * Lets code read a string Id from any implementing type.
 */
namespace Grappler
{
    public interface IGrappleId
    {
        string Id { get; }
    }
}
