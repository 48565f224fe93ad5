/*
 * Design-time model with a fixed host, two target servers and a service name.
 */
namespace DeploySettings
{
    public class SampleDeployActionsModel : DeployActionsModel
    {
        public SampleDeployActionsModel()
            : base("Test", new[] { "faxnode1.example", "faxnode2.example" }, "RFREMOTE")
        {
        }
    }
}
