/*
 * Models a text annotation that moves from selecting, through editing, to finished. It starts in
 * selecting mode with the font size passed to the constructor. Accept keeps the text and cancel
 * clears it. Both turn off selecting and editing, mark the annotation complete and call
 * DoEverythingChanged. JustText becomes true only when neither selecting nor editing is active,
 * which lets a view switch to showing plain text.
 */
using System.Threading.Tasks;
using Fax.Localization;
using Fax.XamlTools;

namespace OutlookAddInControls.Models
{
    public class TextAnnotationModel : AnnotationModel
    {
        private string text;
        private bool isEditing;
        private bool isSelecting;

        public TextAnnotationModel(int fontSize)
        {
            ScaledFont = fontSize;

            IsSelecting = true;
        }

        protected override Task<bool> OnAccept()
        {
            IsEditing = false;
            IsSelecting = false;
            IsComplete = true;

            DoEverythingChanged();

            // Accepting always succeeds, and the result is returned as an already completed task
            // because the work is synchronous.
            return Task.FromResult(true);
        }

        protected override Task OnCancel()
        {
            Text = "";
            IsEditing = false;
            IsSelecting = false;
            IsComplete = true;

            DoEverythingChanged();

            return Task.FromResult(true);
        }

        public string OkButtonText
        {
            get { return new LocalizedString(GetType(), "OkButtonText", "Ok"); }
        }

        public string CancelButtonText
        {
            get { return new LocalizedString(GetType(), "CancelButtonText", "Cancel"); }
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;

                // Calls DoEverythingChanged here, not a single-property notice like the other
                // setters use.
                DoEverythingChanged();
            }
        }

        public bool IsEditing
        {
            get
            {
                return isEditing;
            }
            set
            {
                isEditing = value;

                DoPropertyChanged(() => IsEditing);
            }
        }

        public bool IsSelecting
        {
            get { return isSelecting; }
            set
            {
                isSelecting = value;

                DoPropertyChanged(() => IsSelecting);
            }
        }

        public bool JustText
        {
            // Goes false again if IsSelecting or IsEditing is set back to true.
            get { return !IsSelecting && !IsEditing; }
        }

        public double ScaledFont { get; private set; }
    }
}
