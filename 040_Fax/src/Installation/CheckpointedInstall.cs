using System;
using System.Collections.Generic;
using System.Linq;
using Fax.Localization;

namespace Fax.Installation
{
    /// <summary>
    /// Generates transactions for installers where an install can be interrupted. Useful when you want 
    /// to alert an admin to a problem but not necessarily prevent the user from continuning.
    /// </summary>
    public class CheckpointedInstall
    {
        public IEnumerable<InstallTransaction> CreateInstallTransactions(IEnumerable<IInstaller> installers, int startingPoint, params int[] checkpoints)
        {
            return GenerateTransactions(installers, startingPoint, checkpoints, installer => installer.InstallOrder);
        }

        public IEnumerable<InstallTransaction> CreateUninstallTransactions(IEnumerable<IInstaller> installers, int startingPoint, params int[] checkpoints)
        {
            return GenerateTransactions(installers, startingPoint, checkpoints, installer => installer.UninstallOrder);
        }

        private IEnumerable<InstallTransaction> GenerateTransactions(IEnumerable<IInstaller> allInstallers, int startingPoint, int[] checkpoints, Func<IInstaller, int> orderSelector)
        {
            List<InstallTransaction> install = new List<InstallTransaction>();

            // int.MaxValue is the implicit last checkpoint, and checkpoints must be greater than
            // the start, so a start of int.MaxValue could never be valid.
            if (startingPoint == int.MaxValue)
                throw new ArgumentException(new LocalizedString(GetType(), "StartingPointCannotBeMaxValue", "Cannot be int.MaxValue."), "startingPoint");
            //add a high number check (so nothing gets missed) after the last check point.
            if (checkpoints.Length == 0 || checkpoints[checkpoints.Length - 1] != int.MaxValue)
                checkpoints = checkpoints.Concat(new[] { int.MaxValue }).ToArray();

            foreach (var checkpoint in checkpoints)
            {
                // Because startingPoint moves to each checkpoint, this also makes the checkpoints
                // strictly ascending. For example, start 0 with checkpoints {10, 20} gives ranges
                // 0–9, 10–19 and 20 up to the implicit last checkpoint.
                if (checkpoint <= startingPoint)
                    throw new ArgumentException(new LocalizedString(GetType(), "CheckPointMustBeGreaterThanStartPoint",
                                                  "Check point ({0}) must be greater than starting point ({1}).", checkpoint, startingPoint), "checkPoints");
                int fromPoint = startingPoint;
                int toPoint = checkpoint - 1; //don't want to go into next check point

                // This is a deferred query. The variables it captures are copied per loop
                // iteration, so each transaction keeps its own range, but it is re-evaluated
                // against allInstallers every time it is enumerated.
                IEnumerable<IInstaller> validInstallers = allInstallers
                    .Where(installer => orderSelector(installer) >= fromPoint
                                        && orderSelector(installer) <= toPoint);

                // Ranges with no installers produce no transaction, so the number of transactions
                // can be less than the number of checkpoints.
                if (validInstallers.Count() > 0)
                {
                    var transaction = new InstallTransaction { Installers = validInstallers };
                    install.Add(transaction);
                }

                startingPoint = checkpoint;
            }

            return install;
        }
    }
}
