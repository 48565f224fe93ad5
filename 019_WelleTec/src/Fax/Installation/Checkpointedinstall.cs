/*
 * Groups installers into ordered batches (InstallTransaction) by the order number each one
 * reports, using InstallOrder or UninstallOrder. Both public methods pass to GenerateTransactions,
 * which walks the checkpoints in sequence and turns each gap between the previous point and the
 * next checkpoint into one transaction. The checkpoints must rise strictly above the starting
 * point and above each other. A final int.MaxValue checkpoint is added when missing, so installers
 * past the last checkpoint still land in a transaction.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Fax.Localization;
namespace Fax.Installation
{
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

        /// <summary>
        /// Splits installers into transactions by order value. Each checkpoint closes the half-open
        /// range [previous point, checkpoint). For example, starting point 0 with checkpoints 10
        /// and 20 gives [0,9], [10,19] and [20, int.MaxValue), and empty ranges make no transaction.
        /// </summary>
        IEnumerable<InstallTransaction> GenerateTransactions(IEnumerable<IInstaller> allInstallers, int startingPoint, int[] checkpoints, Func<IInstaller, int> orderSelector)
        {
            var transactions = new List<InstallTransaction>();

            // int.MaxValue is rejected because the closing checkpoint is int.MaxValue and must be
            // strictly greater than the starting point.
            if (startingPoint == Int32.MaxValue)
            {
                throw new ArgumentException((string)new LocalizedString(GetType(), "StartingPointCannotBeMaxValue", "Cannot be int.MaxValue."), "startingPoint");
            }
         
            if (checkpoints.Length == 0 || checkpoints[checkpoints.Length - 1] != int.MaxValue)
            {
                //NOTE:  Make sure that the last transaction is in order.
                checkpoints = checkpoints.Concat(new[] { int.MaxValue }).ToArray();
            }

            foreach (int checkpoint in checkpoints)
            {
                // Since startingPoint advances to each checkpoint, checkpoints must strictly
                // increase; e.g. starting at 0 with 10, 10 throws on the second 10.
                if (checkpoint <= startingPoint)
                {
                    throw new ArgumentException((string)new LocalizedString(GetType(), "CheckPointMustBeGreaterThanStartPoint", "Check point ({0}) must be greater than starting point ({1}).", checkpoint, startingPoint), "checkPoints");
                }

                // The bounds are copied inside the loop so each lazy Where query keeps its own
                // range; capturing startingPoint directly would see its later, reassigned value.
                var from = startingPoint;
                var to = checkpoint - 1;
                IEnumerable<IInstaller> installers = allInstallers.Where(installer => orderSelector(installer) >= from && orderSelector(installer) <= to);

                // Installers holds a lazy query, so it is enumerated here and again whenever the
                // transaction's Installers is read.
                if (installers.Count() > 0)
                {
                    var transaction = new InstallTransaction
                    {
                        Installers = installers
                    };
                    transactions.Add(transaction);
                }
                startingPoint = checkpoint;
            }

            return transactions;
        }
    }
}
