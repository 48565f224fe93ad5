namespace Outlook2010AddIn 
{

    using System;
    
    using Outlook = Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// Wrapper around the Outlook explorer to support event handling
    /// </summary>
    
    internal class OutlookExplorer {
        
        private Microsoft.Office.Interop.Outlook.Explorer MWindow;
        
        public event System.EventHandler Close;
        
        public event System.EventHandler<OutlookExplorer.InvalidateEventArgs> InvalidateControl;
        
        private void OutlookExplorer_Forward(object Forward, ref bool Cancel) {
            ((Outlook.MailItem)(Forward)).MessageClass = "IPM.NOTE";
        }
        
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
