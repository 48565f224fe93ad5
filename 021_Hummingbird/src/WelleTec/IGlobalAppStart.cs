/*
 * Declares one Main method that takes a string array and returns an int.
 */
namespace WelleTec
{
    public interface IGlobalAppStart
    {
        int Main(string[] args);
    }
}
