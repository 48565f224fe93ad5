/*
 * Base class for the web pages. It keeps a SessionInfo in session state across requests, picks the
 * culture and UI culture from the browser's languages against a configured list, localizes the
 * page and sets its text direction. OnInit loads or creates the SessionInfo, runs SetupCulture,
 * localizes through Localizer and writes the dir attribute. OnUnload stores the SessionInfo back
 * into session. Supported UI cultures come from a semicolon-separated app setting, or just "en"
 * when it is missing. Derived pages must bind htmlID, or OnInit throws.
 */
using System;
using System.Collections;
using System.Web.Configuration;
using System.Web.UI.HtmlControls;
using WelleTec.Tools.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Security.Principal;
using System.Web;
using WelleTec.Tools.Localization;

namespace WelleTec.Tools.Web
{
    public class Page : System.Web.UI.Page
    {
        /// <summary>
        /// Must be bound by the derived page to its html element. OnInit throws when it is null and
        /// writes the dir attribute onto it.
        /// </summary>
        protected HtmlGenericControl htmlID;
        public static Localizer loc;

        protected const string strCssRequired = "RequiredFieldInput";

        /// <summary>
        /// Session key under which the SessionInfo is kept between requests.
        /// </summary>
        public const string SessionIndex = "SessionInfo";
        /// <summary>
        /// Session key for the text that DisplayMessage hands to the message page.
        /// </summary>
        public const string SessionMessage = "SessionMessage";
        /// <summary>
        /// App setting key for the semicolon-separated list of supported UI culture names.
        /// </summary>
        public const string UICultures = "SupportedUICultures";
        protected SessionInfo SI { get { return m_si; } }

        private SessionInfo m_si;
        private Hashtable m_SupportedUICultures;

        /// <summary>
        /// Supported Cultures in the configuration file.
        /// </summary>
        public Hashtable SupportedUICultures
        {
            get
            {
                if (m_SupportedUICultures == null)
                {
                    m_SupportedUICultures = new Hashtable();
                    string uiCultures = WebConfigurationManager.AppSettings[UICultures];
                    if (!string.IsNullOrEmpty(uiCultures))
                    {
                        // Each name is both key and value. A repeated name, such as "en;de;en",
                        // makes Hashtable.Add throw. Lookups later compare against
                        // CultureInfo.Name with the default string comparison, so names must match
                        // its spelling exactly.
                        string[] al = WebConfigurationManager.AppSettings[UICultures].Split(';');

                        foreach (string s in al)
                        {
                            m_SupportedUICultures.Add(s, s);
                        }
                    }
                    else
                    {
                        m_SupportedUICultures.Add("en", "en");
                    }


                }
                return m_SupportedUICultures;
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public Page()
        {
        }

        protected override void OnInit(EventArgs e)
        {
            // A new SessionInfo has null cultures, so SetupCulture negotiates them. It is stored
            // in session only in OnUnload.
            if (Session[SessionIndex] == null)
            {
                m_si = new SessionInfo();
                
            }
            else
            {
                m_si = (SessionInfo)Session[SessionIndex];
            }

            // Cultures must be set before localizing, because LocalizeWebPage is given
            // SI.UICulture.
            SetupCulture();

            //Localizing the page
            Localizer.LocalizeWebPage(this, SI.UICulture);

            if (htmlID == null)
            {
                throw new InvalidOperationException(string.Format("The requested page did not provide the HTMLid attribute."));
            }

            //check for the current direction
            string dir = htmlID.Attributes["dir"];
            // The session flag, cleared by SetupCulture for Arabic or Hebrew, decides the
            // attribute. Any dir already in the markup is replaced.
            if (SI.FlowLeftToRight)
            {
                htmlID.Attributes["dir"] = "ltr";
            }
            else 
            {
                htmlID.Attributes["dir"] = "rtl";
            }

            base.OnInit(e);
        }

        protected override void OnUnload(EventArgs e)
        {
            if (m_si != null)
            {
                // Writing back on every unload keeps changes made during the request. If OnInit
                // never ran, m_si is null and nothing is stored.
                Session[SessionIndex] = m_si;
            }

            base.OnUnload(e);
        }

        protected override void OnPreRender(EventArgs evt)
        {
            // Logs the thread's UI culture, which SetupCulture set during OnInit.
            Global.trace.Verbose(string.Format("Page::OnPreRender: Performing substitutions for {0}", Thread.CurrentThread.CurrentUICulture.Name));
            base.OnPreRender(evt);
        }

        protected void SetupCulture()
        {
            // Once both cultures are in the session, later requests reuse them without reading the
            // browser's languages again.
            if (SI.Culture != null && SI.UICulture != null)
            {
                Thread.CurrentThread.CurrentCulture = SI.Culture;
                Thread.CurrentThread.CurrentUICulture = SI.UICulture;
                return;
            } 
            
            // Retrieve the list of languages supported
            SI.Culture = null;
            SI.UICulture = null;
            // UserLanguages is null when the request has no Accept-Language header. The empty
            // array then leads straight to the en-us default.
            foreach (string lang in this.Request.UserLanguages ?? new string[0])
            {
                string strLang = lang.Split(';')[0]; // This removes the "quality level" in an entry like this: "en-US;q=0.7"
                CultureInfo language;
                try
                {
                    // CreateSpecificCulture turns a neutral name into a specific one, such as "fr"
                    // into "fr-FR". Unknown names throw and are skipped.
                    language = CultureInfo.CreateSpecificCulture(strLang);
                }
                catch (ArgumentException)
                {
                    continue;
                }
                if (SupportedUICultures.ContainsKey(language.Name))
                {

                    SI.Culture = language;
                    SI.UICulture = language;
                    break;
                }
                else 
                {
                    // Fallback to the parent. For example, browser "de-AT" with only "de"
                    // configured gives Culture de-AT for formatting and UICulture de for text.
                    if (SupportedUICultures.ContainsKey(language.Parent.Name))
                    {
                        SI.Culture = language;
                        SI.UICulture = language.Parent;
                        break;
                    }
                }
            }
            //set the default culture en-us
            if (SI.Culture == null)
            {
                // With no match, formatting uses en-US and text uses its parent, neutral en.
                CultureInfo language = new CultureInfo("en-us");

                SI.Culture = language;
                SI.UICulture = language.Parent;
            }

            Thread.CurrentThread.CurrentCulture = SI.Culture;
            Thread.CurrentThread.CurrentUICulture = SI.UICulture;

            //to support other flow languages
            if (string.Compare(SI.UICulture.TwoLetterISOLanguageName, "ar", true) == 0 ||
               string.Compare(SI.UICulture.TwoLetterISOLanguageName, "he", true) == 0)
            {
                // The right-to-left flag is set only for Arabic or Hebrew UI cultures. For any
                // other culture it keeps its current value.
                SI.FlowLeftToRight = false;
            }

        }

        /// <summary>
        /// Creates a message page and redirects to it if page is not empty.  Otherwise, writes message to Response and ends it.
        /// </summary>
        /// <param name="message">The message to display.</param>
        /// <param name="page">The page to redirect to.</param>
        protected void DisplayMessage(string message, string page)
        {
            // Any non-empty page value leads to a redirect to DisplayMessage.aspx, which reads the
            // message from session state.
            if (!string.IsNullOrEmpty(page))
            {
                Session[SessionMessage] = message;
                // Passing true ends the response, so nothing after this runs for the request.
                this.Response.Redirect("DisplayMessage.aspx", true);
            }
            else
            {
                this.Response.Write("<h1>" + message + "</h1>");
                this.Response.End();
            }
        }

        public void SetupModalPage(string title)
        {
            // Server caching, client caching and storage are turned off and the expiry date is in
            // the past, so the browser fetches the modal page again rather than reusing a copy.
            Response.Cache.SetNoServerCaching();
            Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
            Response.Cache.SetNoStore();
            Response.Cache.SetExpires(new DateTime(1900, 1, 1, 0, 0, 0, 0));
            // A base target of _self keeps links and form posts inside the modal window.
            Response.Write("<base target=\"_self\">\n");
            // A null or empty title writes no title element.
            if (title != null && title.Length > 0)
            {
                Response.Write(string.Format("<Title>{0}</title>\n", title));
            }
        }

        /// <summary>
        /// Convenience class to get the localized text for the element.
        /// If no text is found, defaultValue will be returned.
        /// The getting string will always concatenate ".Custom" to the key
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        protected string GetText(string key, string defaultValue)
        {
            string text = defaultValue;

            if (!string.IsNullOrEmpty(key))
            {
                // A localizer is created per call for this page's type and the session's culture.
                Localizer pageLoc = new Localizer(this.GetType().BaseType, SI.UICulture);

                // The key gets ".Custom" appended, so "Header" is looked up as "Header.Custom". A
                // null or empty key skips the lookup and returns defaultValue.
                text = pageLoc.Get(key + ".Custom", defaultValue);
            }
            return text;
        }
    }
}
