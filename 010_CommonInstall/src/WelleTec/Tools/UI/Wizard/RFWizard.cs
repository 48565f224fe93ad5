using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WelleTec.Tools.UI.Wizard
{
    /// <summary>
    /// A delegate defining the parameter and return type for BasicWizard.PageSelector.
    /// </summary>
    public delegate IEnumerable<IWizardSequencable> WizardPager(WizardSequence sequence);

    /// <summary>
    /// Adds a title and subtitle to a page. Each has its own changed event, so updates made after
    /// the page is shown can be picked up.
    /// </summary>
    public interface IBasicWizardPage : IWizardPage
    {
        string Title { get; }
        string Subtitle { get; }

        event EventHandler TitleChanged;
        event EventHandler SubtitleChanged;
    }


    /// <summary>
    /// This interface is implemented by the entity responsible for controlling the
    /// buttons of an IBasicWizard and its constituent IWizardPages.
    /// </summary>
    public interface IWizardButtons
    {
        /// <summary>
        /// Each accessor is marked [DebuggerStepThrough], so the debugger steps over these members
        /// rather than into them.
        /// </summary>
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
        bool ButtonsEnabled { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }
        event EventHandler LinkClicked;

        void PerformClickBack();
        void PerformClickNext();
        void PerformClickCancel();
    }

    /// <summary>
    /// Receives only the arguments, with no sender, unlike WizardEventHandler.
    /// </summary>
    public delegate void WizardCancellationConfirmationHandler(WizardCancelableEventArgs e);

    public delegate void WizardEventHandler(object sender, WizardCancelableEventArgs e);

    /// <summary>
    /// Defines the method that will handle the IBasicWizard.OnPageChanging event.
    /// </summary>
    public delegate void WizardPageChangingEventHandler(object sender, WizardPageChangedEventArgs e);



    public interface IWizardEnumerator
    {
        /// <summary>
        /// Returns the items for the given sequence; each item may be a page or a further sequence.
        /// </summary>
        IEnumerable<IWizardSequencable> Pages(WizardSequence sequence);
    }

    public interface IWizardPage : IWizardSequencable
    {

        void PageBegin(IWizardButtons buttons);

        void PageEnd();

        void PageValidate(WizardCancelableEventArgs e);

        void Back(WizardCancelableEventArgs e);

        void Next(WizardCancelableEventArgs e);

        void Cancel(WizardCancelableEventArgs e);

        bool SuppressConfirmCancellation { get; }

        Type CustomFrameType { get; }

        Control Control { get; }

        void DisableBack();

        void HideBack();
    }

    /// <summary>
    /// An item in a wizard sequence. IsPage says which accessor applies: GetPage for a page,
    /// GetSequence otherwise. Pages and nested sequences can therefore share one list, such as the
    /// result of WizardPager.
    /// </summary>
    public interface IWizardSequencable
    {
        bool IsPage { get; }

        IWizardPage GetPage();

        WizardSequence GetSequence();
    }

    /// <summary>
    /// Specify the resulting action of the wizard page.
    /// </summary>
    public enum WizardResult
    {
        /// <summary>
        /// The page has not yet been viewed.
        /// </summary>
        None,
        /// <summary>
        /// The left-most button, named "back", was clicked. This button should
        /// always place the wizard in the previous page. If this is the first
        /// page, disable this button.
        /// </summary>
        Back,
        /// <summary>
        /// The right-most button, named "next", was clicked. This button should
        /// always place the wizard in the next pages. If this is the last page,
        /// this button should place the wizard in the completion page.
        /// </summary>
        Next
    }
}
