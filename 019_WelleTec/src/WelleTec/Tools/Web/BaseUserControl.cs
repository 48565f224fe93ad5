using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WelleTec.Tools.Localization;

/// This class performs basic administrative duties that are common
/// to any webpage.
namespace WelleTec.Tools.Web
{
    /// <summary>
    /// Base for user controls sharing the page's session object under the same key and its own
    /// static Localizer.
    /// </summary>
    public class BaseUserControl<T> : System.Web.UI.UserControl where T : BaseSessionInfo, new()
    {
		/// <summary>
		/// Refreshed from session on each OnInit, so it is the same object the page uses.
		/// </summary>
		protected T         sessionInfo;
        /// <summary>
        /// Separate from the page's loc; GetText uses a localizer held by each control instance
        /// so that every request gets its own culture and control type.
        /// </summary>
        public static Localizer loc;
        private Localizer instanceLoc;
        public const string SessionIndex = "SessionInfo";

        // Constructor
		public BaseUserControl()
		{
		}

        /// <summary>
        /// Called after a user-control it initialized.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            sessionInfo = (T)Session[SessionIndex];
            // Creates and stores a session object if the control is initialized before any page
            // has done so.
            if (sessionInfo == null)
                Session[SessionIndex] = sessionInfo = new T();

            // ControlState is persisted across post-backs, just set a hidden field and
            // access values as local parameters.  No post-backs required.  Setting these
            // as parameters instead of establishing data binding using thescripts allows
            // the AJAX grid to initialize completes before adding data.
            Page.RegisterRequiresControlState(this);

			// Invoke the base class
			base.OnInit( e );
        }

        protected string GetText(string key, string defaultValue)
        {
            string value = defaultValue;

            if (!String.IsNullOrEmpty(key))
            {
                // Created lazily because OnInit does not build it; needs sessionInfo from OnInit
                // to be set first.
                if (instanceLoc == null)
                {
                    instanceLoc = new Localizer(GetType().BaseType, sessionInfo.UICulture);
                }
                value = instanceLoc.Get(key + ".Custom", defaultValue);
            }
            return value;
        }

        /// <summary>
        /// Empty hook for derived controls to fill their content when asked.
        /// </summary>
        public virtual void LoadContent()
        {
        }
    }
}
