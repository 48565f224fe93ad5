using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Globalization;
using System.Threading;

/// This pages stores global user-information like user-name,
/// locale and date-format as well as instantiating the 
/// Localizer-object.
namespace WelleTec.Tools.Web
{
    using WelleTec.Tools.Diagnostics;
    using WelleTec.Tools.Localization;

    /// <summary>
    /// Summary description for BasePage.
    /// </summary>
    /// 
    public class BasePage<T> : System.Web.UI.Page where T : BaseSessionInfo, new()
    {
        /// <summary>
        /// Controls used by this user-control.
        /// </summary>
        /// These controls will be injected into markup code
        /// by the parser.
        protected System.Web.UI.HtmlControls.HtmlElement htmlID;

        /// <summary>
        /// Static and shared across concurrent requests; each OnInit overwrites it with the current
        /// request's culture and also keeps it in Context.Items, where GetText reads it.
        /// </summary>
        public static Localizer loc;

        private const string    LocalizerItem = "BasePage.Localizer";
        public const string     SessionIndex = "SessionInfo";
        public const string     SessionMessage = "SessionMessage";
        public const string     UICultures = "SupportedUICultures";
        private Hashtable       m_SupportedUICultures;

        /// <summary>
        /// Reads and writes the session directly each time, so every page sharing the key sees the
        /// same object.
        /// </summary>
        protected T SessionInfo
        {
            get
            {
                return (T) Session[SessionIndex];
            }
            set
            {
                Session[SessionIndex] = value;
            }
        }

        // Clears any cached session info, including any cached supported cultures
        protected T ClearSessionInfo()
        {
            // Stores a fresh session object and drops the cached culture list so both are rebuilt
            // from current settings.
            SessionInfo = new T();
            SupportedUICultures = null;
            return SessionInfo;
        }

        /// <summary>
        /// Built once per page object from the semicolon list in appSettings; a repeated entry
        /// makes Hashtable.Add throw.
        /// </summary>
        public Hashtable SupportedUICultures
        {
            get
            {
                if (m_SupportedUICultures == null)
                {
                    m_SupportedUICultures = new Hashtable();

                    // SupportedUICultures tag is optional, if it is not provided, default to "en"
                    string supportedUICulture = System.Web.Configuration.WebConfigurationManager.AppSettings[UICultures];
                    if (!string.IsNullOrEmpty(supportedUICulture))
                    {
                        string[] cultures = System.Web.Configuration.WebConfigurationManager.AppSettings[UICultures].Split(';');
                        foreach (string cs in cultures)
                        {
                            m_SupportedUICultures.Add(cs, cs);
                        }
                    }
                    else
                    {
                        // Falls back to neutral English when the setting is absent or empty.
                        m_SupportedUICultures.Add("en", "en");
                    }
                }
                return m_SupportedUICultures;
            }

            protected set
            {
                m_SupportedUICultures = value;
            }
        }


        /// <summary>
        /// Called when the class is initialized.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Invoke the base class
            base.OnInit(e);

            // Retrieve session-objet. This has the benefit
            // that it is only retrieved once and stored throughout
            // the session.
            SessionInfo = (T)Session[SessionIndex];
            // A new session also drops the cached culture list so it is reread before culture
            // detection.
            if (SessionInfo == null)
            {
                Session[SessionIndex] = SessionInfo = new T();
                SupportedUICultures = null;
            }

            // Autodetect preferred language... can be overridden by web.config location defaults
            SetupCulture();

            // Register controls
            loc = new Localizer(this.GetType().BaseType, SessionInfo.UICulture);
            Context.Items[LocalizerItem] = loc;
            // Localizes control text only on first load; postbacks keep the text already in view
            // state.
            if (this.Page.IsPostBack == false)
            {
                Localizer.LocalizeWebPage(this, SessionInfo.UICulture);
            }

            if (htmlID == null)
            {
                // A page without its own html element is allowed only under a master page, which
                // then sets the direction.
                if (Master == null)
                    throw new InvalidOperationException(String.Format("The requested page did not provide the HTMLid attribute."));
            } else {
                // Check if page is flowing left to right or right to left
                if (SessionInfo.FlowLeftToRight)
                    htmlID.Attributes["dir"] = "ltr";
                else
                    htmlID.Attributes["dir"] = "rtl";
            }
        }

        protected override void OnUnload(EventArgs e)
        {
            // Stash cached info
            if (SessionInfo != null)
            {
                // Writes the object back at the end of the request so state changes are stored
                // again under the key.
                Session[SessionIndex] = SessionInfo;
            }
            base.OnUnload(e);
        }


        /// <summary>
        /// Called after the page is loaded.
        /// </summary>
        protected override void OnPreRender(EventArgs evt)
        {
            EzTrace.LocalizationTrace.Verbose(String.Format("Page::OnPreRender: Performing substitutions for {0}", 
                System.Threading.Thread.CurrentThread.CurrentUICulture.Name));

            // Invoke the base class
            base.OnPreRender(evt);
        }

        /// <summary>Setup the current culture.</summary>
        protected void SetupCulture()
        {
            // Reuses the culture chosen earlier in the session, so the browser language is checked
            // only once per session.
            if (this.SessionInfo.Culture != null && this.SessionInfo.UICulture != null)
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = this.SessionInfo.Culture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = this.SessionInfo.UICulture;
            }
            else
            {
                this.SessionInfo.Culture = null;
                this.SessionInfo.UICulture = null;

                if (Request.UserLanguages != null)
                {
                    foreach (string language in Request.UserLanguages)
                    {
                        // Drops the quality weight, so "de-DE;q=0.8" becomes "de-DE"; header order
                        // decides preference.
                        string lan = language.Split(';')[0];
                        // Skips a language tag the framework does not know.
                        CultureInfo culture;
                        try
                        {
                            culture = CultureInfo.CreateSpecificCulture(lan);
                        }
                        catch (ArgumentException)
                        {
                            continue;
                        }

                        // Check if we can work with this localization

                        if (SupportedUICultures.ContainsKey(culture.Name))
                        {
                            this.SessionInfo.Culture = culture;
                            this.SessionInfo.UICulture = culture;
                            break;
                        }
                        else if (SupportedUICultures.ContainsKey(culture.Parent.Name))
                        {
                            this.SessionInfo.Culture = culture;
                            this.SessionInfo.UICulture = culture.Parent;
                            break;
                        }
                    }
                }
                // If no matching culture found, default to en-us
                if (this.SessionInfo.Culture == null)
                {
                    CultureInfo culture = new CultureInfo("en-us");
                    this.SessionInfo.Culture = culture;
                    this.SessionInfo.UICulture = culture.Parent;
                }
                System.Threading.Thread.CurrentThread.CurrentCulture = this.SessionInfo.Culture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = this.SessionInfo.UICulture;

                // Right-to-left is switched on only for Arabic or Hebrew and never reset here.
                if (string.Compare(this.SessionInfo.UICulture.TwoLetterISOLanguageName, "ar", true) == 0 ||
                    string.Compare(this.SessionInfo.UICulture.TwoLetterISOLanguageName, "he", true) == 0)
                {
                    this.SessionInfo.FlowLeftToRight = false;
                }
            }
        }

        /// <summary>
        /// Reads key plus ".Custom"; a null or empty key returns the default without touching loc.
        /// </summary>
        protected static string GetText(string key, string defaultValue)
        {
            string value = defaultValue;

            if (!String.IsNullOrEmpty(key))
            {
                Localizer current = (HttpContext.Current != null ? HttpContext.Current.Items[LocalizerItem] as Localizer : null) ?? loc;
                value = current.Get(key + ".Custom", defaultValue);
            }

            return value;
        }


        // Helper function for ensuring that a dialog box was entered before processing
        protected void PostBackAlert(string message, Type pageType)
        {
            // The message is JavaScript-encoded so quotes and line breaks cannot end the alert
            // string early.
            StringBuilder sb = new StringBuilder();
            sb.Append("<script type='text/javascript'>");
            sb.Append("alert('").Append(HttpUtility.JavaScriptStringEncode(message)).Append("');");
            sb.Append("</script>");
            // The fixed key means only the first alert registered per request and type is
            // rendered.
            ClientScript.RegisterStartupScript(pageType, "onLoadCall", sb.ToString());
        }

        protected void DisplayMessage(string message, string page)
        {
            // Any non-empty page value sends the user to DisplayMessage.aspx with the text in
            // session; the value itself is not used as a target.
            if (!string.IsNullOrEmpty(page))
            {
                Session[SessionMessage] = message;
                // Passing true ends the response, so the return after it is not reached.
                Response.Redirect(@"DisplayMessage.aspx",true);
                return;
            }

            // Encoded so the message cannot inject markup.
            Response.Write("<h1>" + HttpUtility.HtmlEncode(message) + "</h1>");
            Response.End();
        }

        protected void SendBytesToClient(string fileName, byte[] bytes)
        {
            // Clears buffered page output so only the file bytes are sent.
            Response.Clear();
            // The file name is added unquoted, so names with spaces or semicolons may be cut short
            // by browsers.
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            Response.AppendHeader("Content-Length", bytes.Length.ToString());
            Response.ContentType = DetermineContentType(fileName);
            Response.BinaryWrite(bytes);
            // Ends the request so no page markup follows the file.
            Response.End();
        }

        // Determine ContentType by extension, defaults to "application/octet-stream".
        static private string DetermineContentType(string filename)
        {
	        // Lowercased so ".PDF" and ".pdf" match the same case; a name with no extension falls
	        // to the default.
	        string extension = System.IO.Path.GetExtension(filename).ToLower();
	        switch (extension)
	        {
                case ".zip":
				    return "application/zip";
			    case ".gif": 
				    return "image/gif";
                case ".tiff":
                case ".tif":
                    return "image/tiff";
			    case ".jpg":
			    case ".jpeg": 
				    return "image/jpeg";
			    case ".bmp": 
				    return "image/bmp";
			    case ".wav":
				    return "audio/wav";
			    case ".mp3": 
				    return "audio/mpeg3";
			    case ".mpg": 
			    case ".mpeg": 
				    return "video/mpeg";
			    case ".rtf": 
				    return "application/rtf";
			    case ".asp": 
				    return "text/asp";
			    case ".pdf": 
				    return "application/pdf";
			    case ".csv":
                case ".xls":
                    return "application/vnd.ms-excel";
			    case ".htm": 
			    case ".html": 
			    // Log files are served as HTML.
			    case ".log":
                    return "text/HTML";
			    case ".xml": 
			    case ".sdxl":
                    return "application/xml";
			    case ".txt": 
				    return "text/plain";
                case ".asf":
                    return "video/x-ms-asf";
                case ".avi":
                    return "video/avi";
                case ".doc":
                    return "application/ms-word";
                case ".dwg":
                    return "image/vnd.dwg";
                case ".xdp":
                    return "application/vnd.adobe.xdp+xml";
                case ".fdf":
                    return "application/vnd.fdf";
                case ".ppt":
                    return "application/mspowerpoint";
                case ".msg":
                    return "application/msoutlook";
                default: 
			        return "application/octet-stream";
	        }
        }

        #region Modal Page Functions

        /// <summary>
        /// This is a helper function to initialize a page that is being shown in a modal manner.
        /// Callers should make sure and open target-less and centered urls to this page to 
        /// prevent inadvertent feedback loops.
        /// 
        /// Absolute paths should be used when opening a target-less page and properly sets the
        /// base to the call to its caller's base path.
        /// 
        /// If the Title text is provided, it sets the Title property of the calling ASP.NET page.  This
        /// is for convenience in managing dual-browser mode as dialogs, which generate duplicate HTML pages
        /// until the modal page actually navigates off of into a new ASP.NET page.
        /// </summary>
        /// <param name="title">Title to be associated with the modal page.</param>

        public void SetupModalPage(string title)
        {
            // Set the non-caching expiration header for the page.
            Response.Cache.SetNoServerCaching();
            // Together these keep browsers and proxies from reusing a dialog page, so every open
            // fetches fresh content.
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Cache.SetNoStore();
            Response.Cache.SetExpires(new DateTime(1900, 1, 1, 0, 0, 0, 0));

            // Force the base reference to be set to _self.
            Response.Write("<base target=\"_self\">\n");

            // Force the title so the user knows what he/she is working with.
            if (title != null && title.Length > 0)
            {
                // The title is encoded so user text cannot inject markup.
                Response.Write(String.Format("<Title>{0}</title>\n", HttpUtility.HtmlEncode(title)));
            }
        }
        #endregion
    }

}
