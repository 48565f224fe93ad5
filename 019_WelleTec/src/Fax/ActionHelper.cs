using System;

namespace Fax
{
	/// <summary>
	/// Provides some helper methods and objects for making better use of <see cref="Action"/>s
	/// </summary>
	public static class ActionHelper
	{
		#region NOTHING

		private static Action nothingAction;

		/// <summary>
		/// An Action that basically does Nothing. 
		/// You can virtually use its memory location as a reference if you want to cancel some delegates.
		/// </summary>
		public static Action Nothing
		{
			get
			{
				// The lazy init is not synchronized. Concurrent first calls can each create an
				// instance, so the reference-identity use is only reliable once the field is set.
				if (nothingAction == null)
					nothingAction = new Action(DoNothing);
				return nothingAction;
			}
		}

		private static void DoNothing() { }

		#endregion

		#region combine

		/// <summary>
		/// Combines the Actions (and basically ignores Actions that are <see cref="ActionHelper.Nothing"/>
		/// </summary>
		public static Action Combine(Action action1, Action action2)
		{
			// When both are null, the shared Nothing is returned, never null, so callers can
			// always invoke the result.
			if (action1 != null && action2 != null)
			{
				// Runs in order. If action1 throws, action2 does not run.
				return () =>
				{
					action1();
					action2();
				};
			}
			else if (action1 != null)
			{
				return action1;
			}
			else if (action2 != null)
			{
				return action2;
			}
			return Nothing;
		}

		#endregion
	}
	/// <summary>
	/// One Nothing instance per type argument T, held in the static field of each closed generic
	/// type.
	/// </summary>
	public static class ActionHelper<T>
	{
		#region NOTHING

		private static Action<T> nothingAction;

		/// <summary>
		/// An Action that basically does Nothing. 
		/// You can virtually use its memory location as a reference if you want to cancel some delegates.
		/// </summary>
		public static Action<T> Nothing
		{
			get
			{
				if (nothingAction == null)
					nothingAction = new Action<T>(DoNothing);
				return nothingAction;
			}
		}

		private static void DoNothing(T input) { }

		#endregion
	}
}
