/*
 * Shows a WizardControl on a form on an STA thread and drives it with PerformClickNext,
 * PerformClickBack and Cancel. PagesSequence is an iterator: the control resumes it after each
 * click, and it picks the next page from MostRecentResult. Leaving the page range ends the
 * sequence and the wizard. An exception thrown from the iterator becomes the wizard's Error.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using WelleTec.Tools.UI.Wizard;
using Xunit;

namespace Fax.Suite.Tests.Tools
{
	/// <summary>
	/// The wizard framework under Xvfb: a WizardControl walks a sequence of pages with Next and Back,
	/// ends after the last page, and ends as cancelled or with the error when a sequence has no
	/// handler for them.
	/// </summary>
	[Collection("WinForms")]
	public class WizardTests
	{
		/// <summary>
		/// Back lowers i and any other result raises it. From "Two", Next makes i 2, the loop
		/// stops, and the wizard ends.
		/// </summary>
		class PagesSequence : WizardSequence
		{
			public readonly WizardPage[] Steps = { new WizardPage { Title = "One" }, new WizardPage { Title = "Two" } };
			public Exception FailAfterFirst;

			public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
			{
				int i = 0;
				while (i >= 0 && i < Steps.Length)
				{
					yield return Steps[i];
					// The exception is thrown only after the first page is shown, so it comes out
					// on the first Next.
					if (FailAfterFirst != null)
						throw FailAfterFirst;
					i += MostRecentResult == WizardResult.Back ? -1 : 1;
				}
			}
		}


		/// <summary>
		/// The form is shown and its messages pumped before steps run, so the first page is already
		/// current.
		/// </summary>
		static void WithWizard(PagesSequence sequence, Action<WizardControl> steps)
		{
			Sta.Run(() =>
			{
				using (var form = new Form())
				{
					var wizard = new WizardControl(sequence) { Dock = DockStyle.Fill };
					form.Controls.Add(wizard);
					form.Show();
					Application.DoEvents();
					steps(wizard);
				}
			});
		}

		static string Title(WizardControl wizard)
		{
			// CurrentPage is null once the sequence has ended.
			return wizard.CurrentPage == null ? null : ((WizardPage)wizard.CurrentPage).Title;
		}

		[Fact]
		public void NextAndBackStepThroughThePagesToTheEnd()
		{
			WithWizard(new PagesSequence(), wizard =>
			{
				bool ended = false;
				wizard.Ended += delegate { ended = true; };
				Assert.Equal("One", Title(wizard));
				// Back is off on the first page and turns on once the wizard is on "Two".
				Assert.False(wizard.EnableBack);
				wizard.PerformClickNext();
				Assert.Equal("Two", Title(wizard));
				Assert.True(wizard.EnableBack);
				wizard.PerformClickBack();
				Assert.Equal("One", Title(wizard));
				wizard.PerformClickNext();
				wizard.PerformClickNext();
				Assert.True(ended);
				// After the wizard ends, no page is current and it reports neither cancel nor
				// error.
				Assert.Null(wizard.CurrentPage);
				Assert.False(wizard.WasCancelled);
				Assert.Null(wizard.Error);
			});
		}

		[Fact]
		public void CancelOrAnUnhandledErrorEndsTheWizard()
		{
			WithWizard(new PagesSequence(), wizard =>
			{
				// With no cancel handler, Cancel returns true and ends the wizard as cancelled.
				Assert.True(wizard.Cancel());
				Assert.True(wizard.IsEnded);
				Assert.True(wizard.WasCancelled);
			});
			var failing = new PagesSequence { FailAfterFirst = new InvalidOperationException("step failed") };
			WithWizard(failing, wizard =>
			{
				wizard.PerformClickNext();
				Assert.True(wizard.IsEnded);
				// The wizard keeps the thrown instance itself as Error, not a wrapper.
				Assert.Same(failing.FailAfterFirst, wizard.Error);
			});
		}
	}
}
