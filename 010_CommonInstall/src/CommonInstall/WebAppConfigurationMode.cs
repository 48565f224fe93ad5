/*
 * Two web app configuration modes. Automatic is 0, so it is the default.
 */
namespace CommonInstall
{
    public enum WebAppConfigurationMode
    {
        Automatic,
        Manual
    }
}
