/*
 * Wizard button bar contract: Back, Next and Cancel each have show, enable and text properties,
 * plus a clickable link and a switch for all buttons.
 */
using System;
using System.Diagnostics;

namespace WelleTec.Tools.UI.Wizard
{
	public interface IWizardButtons
	{
		bool ShowBack { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }
		bool EnableBack { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }
		string BackText { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }

		bool ShowNext { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }
		bool EnableNext { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }
		string NextText { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }

		bool ShowCancel { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }
		bool EnableCancel { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }
		string CancelText { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }

		bool LinkEnabled { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }
		string LinkText { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }

		/// <summary>
		/// Applies to the whole bar at once, separate from the per-button Enable properties.
		/// </summary>
		bool ButtonsEnabled { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }

		event EventHandler LinkClicked;
		/// <summary>
		/// Let code trigger Back, Next or Cancel without a user click.
		/// </summary>
		void PerformClickBack(); void PerformClickNext(); void PerformClickCancel();
	}
}
