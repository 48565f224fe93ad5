/*
 * Installs the Microsoft PIA 2005 redistributable unless it is already present. OnEvaluate asks
 * MsiHelper for the state of each listed MSI product code. It reports Complete when one is
 * installed for the current user, and Run otherwise. OnRun then sets the progress text and
 * launches the redistributable executable, found through the manager's install source, with
 * arguments that run msiexec silently on the bundled MSI.
 */
using System;

using WelleTec.Tools.Localization;

using Fax.WindowsInstaller;
using TaskWizard;
using WelleTec.Tools.IO;
using WelleTec.Tools;
using WelleTec.Install.Base;

namespace CommonInstall.Tasks
{
    public class InstallPia2005 : InstallTask
    {
        /// <summary>
        /// Static, so every instance shares one localizer for its name, description and progress
        /// text.
        /// </summary>
        static WelleTec.Tools.Localization.Localizer loc = new Localizer();

        public InstallPia2005() : base()
        {
            this.Name = loc.Get("Name", "Microsoft Primary Interoperability Assemblies 2005");
            this.ShortName = loc.Get("ShortName", "Microsoft PIA 2005");
            this.Description = loc.Get("Description", "Microsoft Primary Interoperability Assemblies 2005 is required.");
        }

        protected override TaskVerdict OnEvaluate()
        {
            TaskVerdict verdict = TaskVerdict.Run;

            // Codes are checked in order, and the first one installed for the current user ends
            // the loop; a product installed only in another state still leaves the verdict as Run.
            Guid[] productCodes = new Guid[] 
                { new Guid(0xD24DB8B9, 0xBB6C, 0x4334, 0x96, 0x19, 0xba, 0x1c, 0x65, 0x0e, 0x13, 0xd3) };   // VS_2005_PIA.msi

            using (MsiHelper msiHelper = MsiHelper.Instance)
            {
                foreach (Guid productCode in productCodes)
                {
                    if (msiHelper.QueryProductState(productCode) == MsiProductState.InstalledForCurrentUser)
                    {
                        verdict = TaskVerdict.Complete;
                        break;
                    }
                }
            }

            return verdict;
        }

        protected override void OnRun(ITaskFeedback feedback)
        {
            // The base run goes first, before this task sets its own message and launches the
            // installer.
            base.OnRun(feedback);

            feedback.Message = loc.Get("ProgressMessage", "Installing Microsoft Primary Interoperability Assemblies");
    
            // msiexec /qn installs the MSI with no user interface, so the whole install proceeds
            // without prompts.
            string arguments = "/q:a /c:\"msiexec /i VS_2005_PIA.msi /qn\"";
            string filePath = Manager.LocateSourceFile("vs_piaredist.exe");
            
            this.LaunchInstall(this.Name, filePath, arguments);
        }
    }
}
