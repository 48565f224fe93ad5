/*
 * Names Windows products. None is 0, the value an unset field holds.
 */
namespace CommonInstall
{
    public enum WindowsProduct
    {
        None,
        Windows2008Server,
        Windows2012Server,
        WindowsVista,
        Windows8
    }
}
