/*
 * Device listing and single reads; Save and Create return WorkState rather than the device itself.
 */
namespace Fax.WebApi.Connector
{
    public interface IDeviceService
    {
        ResultSet<Device> Get(Search search, DeviceOrder order, Paging paging);

        Device GetSingle(string id);

        bool Delete(string id);

        WorkState<Device> Save(Device device);

        WorkState<Device> Create(Device device);
    }
}
