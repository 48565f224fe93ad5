/*
 * Writes a one-service ApplicationServices configuration to a temporary file, then loads and
 * applies it under a German culture. It checks that the Setter's decimal text is read with the
 * invariant format. The configuration names Tuning as both the service type and its
 * implementation, so ApplicationServices.Get<Tuning> returns the configured instance.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using Fax.Applications;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// ApplicationServicesConfig: a service's properties set from ApplicationServices.xml read the same on every machine.
    /// </summary>
    public class ApplicationServicesConfigTests
    {
        public class Tuning
        {
            public decimal Rate { get; set; }
        }

        [Fact]
        public void SetterReadsANumberTheSameUnderAnyCulture()
        {
            string file = Path.GetTempFileName();
            // The Implementation TypeName carries the assembly name and the Type name does not.
            // The '+' is the CLR separator between the nested Tuning class and the test class that
            // contains it.
            File.WriteAllText(file, "<ApplicationServices><Services><Service>"
                + "<Type><TypeName>Fax.Suite.Tests.Fax.ApplicationServicesConfigTests+Tuning</TypeName></Type>"
                + "<Implementation><TypeName>Fax.Suite.Tests.Fax.ApplicationServicesConfigTests+Tuning, Fax.Suite.Tests</TypeName></Implementation>"
                + "<Properties><Setter Property=\"Rate\" Value=\"1.5\" /></Properties>"
                + "</Service></Services></ApplicationServices>");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE uses a comma as its decimal separator, so reading "1.5" with the thread
                // culture would not give 1.5. The finally block restores the previous culture and
                // deletes the file, so later tests run unaffected.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                ApplicationServicesConfig.Default.ApplyConfig(ApplicationServicesConfig.Default.LoadConfig(file));
                Assert.Equal(1.5m, ApplicationServices.Get<Tuning>().Rate);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(file);
            }
        }
    }
}
