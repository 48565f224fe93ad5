/*
 * Three registry access modes: Read, ReadWrite and Create.
 */
namespace Fax.Storage
{
    public enum RegistryHelperMode
    {
        Read,
        ReadWrite,
        Create
    }
}
