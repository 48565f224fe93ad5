/*
 * Requires one of three versions of a server product, each detected by MsiCheckTaskVerdict on a
 * single GUID. Evaluation stores the detected version in Manager.Settings.SharepointVersion,
 * preferring 2007, then 2010, then 2013, and appends it to the task's Name. If no version is
 * found, the setting is emptied. The task then sets a message and returns RequiresUserAction; it
 * has no install step.
 */
using System;
using System.ServiceProcess;
using Microsoft.Win32;
using TaskWizard;

using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace CommonInstall.Tasks
{
    class RequireSharePoint : InstallTask
    {
        private static readonly Localizer loc = new Localizer();

        public RequireSharePoint()
        {
            Name = loc.Get("Name", "SharePoint");
            ShortName = loc.Get("ShortName", "SharePoint");
            Description = loc.Get("Description", "SharePoint is required.");
        }

        /// <summary>
        /// Each of the three checks returns true only when the verdict for its single GUID is
        /// Complete.
        /// </summary>
        bool CheckSharePoint2007()
        {
            if (MsiCheckTaskVerdict(new Guid[] {
                new Guid(@"{90120000-110D-0000-1000-0000000FF1CE}") }) != TaskVerdict.Complete)
            {
                return false;
            }
            return true;
        }
        bool CheckSharePoint2010()
        {
            if (MsiCheckTaskVerdict(new Guid[] {
                new Guid(@"{90140000-110D-0000-1000-0000000FF1CE}") }) != TaskVerdict.Complete)
            {
                return false;
            }
            return true;
        }
        bool CheckSharePoint2013()
        {
            if (MsiCheckTaskVerdict(new Guid[] {
                new Guid(@"{90150000-110D-0000-1000-0000000FF1CE}") }) != TaskVerdict.Complete)
            {
                return false;
            }
            return true;
        }

        protected override TaskVerdict OnEvaluate()
        {
            TaskVerdict verdict = TaskVerdict.RequiresUserAction;
            // All three checks are evaluated before the choice, so each one runs even when an
            // earlier one has already passed.
            bool shrpnt2007 = CheckSharePoint2007();
            bool shrpnt2010 = CheckSharePoint2010();
            bool shrpnt2013 = CheckSharePoint2013();

            if(shrpnt2007)
            {
                Manager.Settings.SharepointVersion = "2007";
            }
            else if(shrpnt2010)
            {
                Manager.Settings.SharepointVersion = "2010";
            }
            else if (shrpnt2013)
            {
                Manager.Settings.SharepointVersion = "2013";
            }
            else
            {
                Manager.Settings.SharepointVersion = string.Empty;
            }

            // Appends a space and the version, giving for example "SharePoint 2010" with the
            // default name; when no version was found, only a trailing space is added.
            Name += " " + Manager.Settings.SharepointVersion;

            // The result is Complete when at least one version was found; the stored version is
            // only the first found in the 2007, 2010, 2013 order.
            if(!shrpnt2007 && !shrpnt2010 && !shrpnt2013)
            {
                UserMessage = loc.Get("Message", "You must install SharePoint 2007, 2010 or 2013. For more information, see the WelleTec Installation Guide.");
                verdict = TaskVerdict.RequiresUserAction;
            }
            else
            {
                verdict = TaskVerdict.Complete;
            }

            return verdict;
        }
    }
}
