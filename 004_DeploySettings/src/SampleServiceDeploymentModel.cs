/*
 * Design-time model that fills the server list with one selected target and one unreachable,
 * non-deployable server, without calling Initialize or any remote check.
 */
using System.Collections.Generic;

namespace DeploySettings
{
    public class SampleServiceDeploymentModel : ServiceDeploymentModel
    {
        public SampleServiceDeploymentModel() : base("RFREMOTE")
        {
            Servers.AddRange(new[]
            {
                new ServerModel("faxnode1.example", null) {IsDeploymentTarget = true},
                new ServerModel("faxnode2.example", null)
                {IsDeploymentTarget = false, DeployabilityDetail = "Unreachable", IsDeployable = false}
            });
        }
    }
}
