namespace Fax.WebApi.Connector
{
    /// <summary>
    /// Sort order for devices; None is the default key.
    /// </summary>
    public class DeviceOrder : Order<DeviceOrderBy>
    {
        public DeviceOrder(string name)
            : base(name, DeviceOrderBy.None)
        {
        }
    }
}
