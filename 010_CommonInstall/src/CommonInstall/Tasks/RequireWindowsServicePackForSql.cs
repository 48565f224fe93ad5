/*
 * Checks whether the Windows version and service pack meet the SQL Server 2012 prerequisite, and
 * turns the result into a task verdict with a message for the user. An older service pack on the
 * two supported 2008 releases needs user action. Windows older than 2008 can't be solved. 2012 and
 * newer pass, and an unknown version value throws.
 */
using System;
using WelleTec.Tools.Localization;
using TaskWizard;

namespace CommonInstall.Tasks
{
    public class RequireWindowsServicePackForSql : CommonInstallTask
    {
        private static readonly Localizer loc = new Localizer();

        public RequireWindowsServicePackForSql()
        {
            Name = loc.Get("Name", "SQL Server 2012 Prerequisite: Windows Service Pack");
            ShortName = loc.Get("ShortName", "Windows Service Pack");
            Description = loc.Get("Description", "SQL Server 2012 requires specific Windows service packs.");
        }

        protected override TaskVerdict OnEvaluate()
        {
            TaskVerdict verdict;
            switch (Manager.Environment.Windows)
            {
                case WindowsVersion.Windows2008R2:
                    // The required pack is compared as a Version. For example, a host reporting
                    // service pack 0.0 fails the check, and the message reads "Service Pack 1.0 or
                    // later" because Version formats as major.minor.
                    Version Windows2008ServicePack1 = new Version(1, 0);
                    if (Manager.Environment.ServicePack >= Windows2008ServicePack1)
                        return TaskVerdict.Complete;
                    string message = loc.Get("Message", "Microsoft SQL Server 2012 requires Windows 2008 R2 Service Pack {0} or later.");
                    UserMessage = string.Format(message, Windows2008ServicePack1);
                    verdict = TaskVerdict.RequiresUserAction;
                    break;
                case WindowsVersion.Windows2008:
                    Version Windows2003ServicePack2 = new Version(2, 0);
                    if (Manager.Environment.ServicePack >= Windows2003ServicePack2)
                        return TaskVerdict.Complete;
                    string message1 = loc.Get("Message", "Microsoft SQL Server 2012 requires Windows 2008 Service Pack {0} or later.");
                    UserMessage = string.Format(message1, Windows2003ServicePack2);
                    verdict = TaskVerdict.RequiresUserAction;
                    break;
                case WindowsVersion.WindowsOlder:
                    // No user action can fix an older Windows release, so the verdict is
                    // Unsolvable rather than RequiresUserAction.
                    verdict = TaskVerdict.Unsolvable;
                    UserMessage = loc.Get("Message", "Microsoft SQL Server 2012 requires Windows 2008 or later.");
                    break;
                case WindowsVersion.Windows2012:
                case WindowsVersion.WindowsNewer:
                    verdict = TaskVerdict.Complete;
                    break;
                default:
                    // An enum value outside the listed cases stops evaluation instead of being
                    // treated as compatible.
                    throw new InvalidOperationException(string.Format("Unsupported value {0} for WindowsVersion.", Manager.Environment.Windows));
            }
            return verdict;
        }
    }
}
