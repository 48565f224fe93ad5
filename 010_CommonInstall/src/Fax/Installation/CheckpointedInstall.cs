using System;
using System.Collections.Generic;
using System.Linq;

namespace Fax.Installation
{
	/// <summary>
	/// Helps the installation and un-installation processes by providing a check point where there is a definite end and start.
	/// </summary>
	public class CheckpointedInstall
	{
		/// <summary>
		/// Creates the install transaction groups.
		/// </summary>
		/// <param name="installers">The installers.</param>
		/// <param name="startingPoint">The install starting order.</param>
		/// <param name="checkpoints">The check points.</param>
		/// <returns></returns>
		public IEnumerable<InstallTransaction> CreateInstallTransactions(IEnumerable<IInstaller> installers, int startingPoint, params int[] checkpoints)
		{
			return GenerateTransactions(installers, startingPoint, checkpoints, i => i.InstallOrder);
		}

		/// <summary>
		/// Creates the un install transaction groups.
		/// </summary>
		/// <param name="installers">The installers.</param>
		/// <param name="startingPoint">The un-install starting order.</param>
		/// <param name="checkpoints">The check points.</param>
		/// <returns></returns>
		public IEnumerable<InstallTransaction> CreateUninstallTransactions(IEnumerable<IInstaller> installers, int startingPoint, params int[] checkpoints)
		{
			return GenerateTransactions(installers, startingPoint, checkpoints, i => i.UninstallOrder);
		}

		private IEnumerable<InstallTransaction> GenerateTransactions(IEnumerable<IInstaller> allInstallers, 
			int startingPoint, int[] checkpoints, Func<IInstaller, int> orderSelector)
		{
			List<InstallTransaction> transactions = new List<InstallTransaction>();

			// MaxValue is the implicit end checkpoint, so a start there would leave no valid
			// range.
			if (startingPoint == int.MaxValue)
				throw new ArgumentException(
					(string)new Localization.LocalizedString(
						GetType(), "StartingPointCannotBeMaxValue", "Cannot be int.MaxValue."), 
					paramName: "startingPoint");

			// MaxValue closes the last range, so every installer ordered at or above the last
			// checkpoint (or the starting point, with no checkpoints) gets a transaction too.
			if (checkpoints.Length == 0 || checkpoints[checkpoints.Length - 1] != int.MaxValue) checkpoints = checkpoints.Concat(new[] { int.MaxValue }).ToArray();

			foreach (var checkPoint in checkpoints)
			{
				// Checkpoints must strictly increase from the start, since each one also becomes
				// the next range's start.
				if (checkPoint <= startingPoint)
					throw new ArgumentException(
						(string)new Localization.LocalizedString(
							GetType(),
							"CheckPointMustBeGreaterThanStartPoint",
							"Check point ({0}) must be greater than starting point ({1}).",
							checkPoint, 
							startingPoint), 
						paramName: "checkPoints");
				int from = startingPoint;
				int to = checkPoint - 1;
				// The range is half-open, e.g. start 10 and checkpoint 20 take orders 10 to 19,
				// and 20 begins the next group.
				var installVersions = allInstallers.Where(installer => orderSelector(installer) >= from && orderSelector(installer) <= to);
				// Ranges with no installers produce no transaction, so the result may hold fewer
				// groups than checkpoints.
				if ((installVersions.Count()) > 0)
				{
					// The query is lazy, so the installers collection is re-filtered whenever the
					// transaction is enumerated.
					var transaction = new InstallTransaction { Installers = installVersions };
					transactions.Add(transaction);
				}
				startingPoint = checkPoint;
			}
			return transactions;
		}
	}
}
