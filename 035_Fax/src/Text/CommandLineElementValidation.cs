/*
 * Three rules for whether a command line element must, may or must not exist.
 */
namespace Fax.Text
{
    public enum CommandLineElementValidation
    {
        MustExist,
        MayExist,
        MustNotExist
    }
}
