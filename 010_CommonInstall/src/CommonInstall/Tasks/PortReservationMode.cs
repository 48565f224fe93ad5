/*
 * Two port reservation modes. Automatic is 0, so it is the default.
 */
namespace CommonInstall.Tasks
{
    public enum PortReservationMode
    {
        Automatic,
        Manual
    }
}
