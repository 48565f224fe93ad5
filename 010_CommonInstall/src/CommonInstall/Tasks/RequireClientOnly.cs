/*
 * Stops a client-only install on a machine that already has the server component, unless the
 * manager reports that the server is local.
 */
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using TaskWizard;

namespace CommonInstall.Tasks
{
    public class RequireClientOnly : CommonInstallTask
    {
        private static readonly Localizer loc = new Localizer();

        public RequireClientOnly()
        {
            Name = loc.Get("Name", "Client Only Install");
            ShortName = loc.Get("ShortName", "Client Only");
            Description = loc.Get("Description", "Client Installation check for WelleTec Server");
        }

        protected override TaskVerdict OnEvaluate()
        {
            TaskVerdict verdict = TaskVerdict.Complete;
            // The installed component flags are queried with an empty argument. The task is
            // Unsolvable only when the Server bit is set and IsLocalServer is false; otherwise it
            // is Complete.
            ProductInfo.WelleTecComponents currentComponents = ProductInfo.QueryInstalledComponents("");
            if ((currentComponents & ProductInfo.WelleTecComponents.Server) != 0 && !Manager.IsLocalServer)
            {
                UserMessage = loc.Get("Message", "Client installer cannot be run on a WelleTec Server. Run the WelleTec Server installer instead.");
                verdict = TaskVerdict.Unsolvable;
            }
            return verdict;
        }
    }
}
