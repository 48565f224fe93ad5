/*
 * Looks up an environment variable by its name and returns the value as a string.
 */
namespace Fax.Configuration
{
    public interface IQueryEnvironmentVariable
    {
        string GetEnvironmentVariable(string variable);
    }
}
