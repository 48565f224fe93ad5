/*
 * Lists the database configuration modes. None is 0, so it is the value an unset field holds.
 */
namespace CommonInstall
{
    public enum DatabaseConfigurationMode
    {
        None,
        CreateNew,
        UseEmpty,
        JoinShared,
        TakeControl,
        Upgrade
    }
}
