/*
 * A single Initialize call that returns the ConnectorInfo.
 */
namespace Fax.WebApi.Connector
{
    public interface IConfigService
    {
        ConnectorInfo Initialize();
    }
}
