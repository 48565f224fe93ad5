/*
 * Starts /bin/sleep for thirty seconds and checks that an ApplicationDescriptor for that
 * executable yields a controller whose status is Running. The finally block kills the process, so
 * it does not outlive a failed assertion.
 */
using System.Diagnostics;
using Fax.Processes;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// ApplicationDescriptor: the controllers of an application take its running instances.
    /// </summary>
    public class ProcessControllerTests
    {
        [Fact]
        public void RunningInstanceIsFoundByItsProcessName()
        {
            using (var sleep = Process.Start("/bin/sleep", "30"))
            {
                try
                {
                    var descriptor = new ApplicationDescriptor { Name = "Sleeper", ExecutablePath = "/bin/sleep" };
                    Assert.Contains(descriptor.GetControllers("/", false), controller => controller.Status == ProcessStatus.Running);
                }
                finally
                {
                    sleep.Kill();
                }
            }
        }
    }
}
