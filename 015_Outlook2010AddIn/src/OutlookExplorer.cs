/*
 * Wraps an Outlook explorer window so that any mail item selected in it has its message class set
 * to "IPM.NOTE" when it is forwarded, and so the owner learns when the window closes. The
 * constructor hooks the explorer's selection-change and close events. Each selection change
 * attaches the forward handler to the selected mail items. On close, both explorer handlers are
 * detached before Close is raised.
 */
namespace Outlook2010AddIn 
{

    using System;
    
    using Outlook = Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// Wrapper around the Outlook explorer to support event handling
    /// </summary>
    
    internal class OutlookExplorer {
        
        /// <summary>
        /// Set once in the constructor and handed out unchanged by Window.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.Explorer MWindow;
        
        public event System.EventHandler Close;
        
        public event System.EventHandler<OutlookExplorer.InvalidateEventArgs> InvalidateControl;

        /// <summary>
        /// Wraps an explorer: a mail item selected in it goes out as a plain note when forwarded, and Close is raised
        /// when the explorer closes.
        /// </summary>
        public OutlookExplorer(Microsoft.Office.Interop.Outlook.Explorer explorer) {
            this.MWindow = explorer;
            this.MWindow.SelectionChange += this.SelectionChange;
            ((Outlook.ExplorerEvents_10_Event)this.MWindow).Close += this.WindowClose;
        }

        private void SelectionChange() {
            foreach (object item in this.MWindow.Selection) {
                var mailItem = item as Outlook.MailItem;
                // Items in the selection that are not mail items are skipped. Removing the handler
                // before adding it keeps exactly one subscription on an item that is selected
                // again.
                if (mailItem != null) {
                    ((Outlook.ItemEvents_10_Event)mailItem).Forward -= this.OutlookExplorer_Forward;
                    ((Outlook.ItemEvents_10_Event)mailItem).Forward += this.OutlookExplorer_Forward;
                }
            }
        }

        /// <summary>
        /// Detaches both explorer handlers first, so the wrapper stops reacting to the closed
        /// window before subscribers are told.
        /// </summary>
        private void WindowClose() {
            this.MWindow.SelectionChange -= this.SelectionChange;
            ((Outlook.ExplorerEvents_10_Event)this.MWindow).Close -= this.WindowClose;
            // The event is null when nobody has subscribed, so it is raised only if there is a
            // handler.
            if ((this.Close != null)) {
                this.Close(this, System.EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Cancel is left untouched, so the forward goes ahead with the changed message class.
        /// </summary>
        private void OutlookExplorer_Forward(object Forward, ref bool Cancel) {
            ((Outlook.MailItem)(Forward)).MessageClass = "IPM.NOTE";
        }
        
        /// <summary>
        /// Packs the control id and the contacts array into InvalidateEventArgs and raises
        /// InvalidateControl if anyone has subscribed.
        /// </summary>
        private void RaiseInvalidateControl(string controlId, System.Array contacts) {
            if ((this.InvalidateControl != null)) {
                this.InvalidateControl(this, new OutlookExplorer.InvalidateEventArgs(controlId, contacts));
            }
        }
        
        internal Microsoft.Office.Interop.Outlook.Explorer Window {
            get {
                return this.MWindow;
            }
        }

        /// <summary>
        /// Both values are set only by the constructor.
        /// </summary>
        public class InvalidateEventArgs : System.EventArgs {
            public InvalidateEventArgs(string controlId, System.Array contacts) {
                this.ControlId = controlId;
                this.Contacts = contacts;
            }

			public System.Array Contacts { get; private set; }
			public string ControlId { get; private set; }
        }
    }
}
