/*
 * Wizard page that also exposes a title and subtitle, each with a change event.
 */
using System;

namespace WelleTec.Tools.UI.Wizard
{
	public interface IBasicWizardPage : IWizardPage, IWizardSequencable
	{
		string Title { get; }
		string Subtitle { get; }

		event EventHandler TitleChanged;
		event EventHandler SubtitleChanged;
	}
}
