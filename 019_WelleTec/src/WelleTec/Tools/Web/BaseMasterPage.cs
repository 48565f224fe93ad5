using System;
using System.Collections;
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
    using WelleTec.Tools.Localization;

    /// <summary>
    /// Summary description for BaseMasterPage.
    /// </summary>
    /// 
    public class BaseMasterPage<T> : System.Web.UI.MasterPage where T : BaseSessionInfo, new()
    {
		/// <summary>
		/// Set from session state in OnInit and shared with every page and control using the same
		/// session key.
		/// </summary>
		protected T             sessionInfo;
        /// <summary>
        /// Static per thread, so each request thread keeps its own; each OnInit replaces it with a
        /// Localizer for that request's culture.
        /// </summary>
        [ThreadStatic]
        public static Localizer loc;

        /// <summary>
        /// Controls used by this user-control.
        /// </summary>
        /// These controls will be injected into markup code
        /// by the parser.
        protected System.Web.UI.HtmlControls.HtmlElement htmlID;

        public const string     SessionIndex = "SessionInfo";

        public const string     UICultures = "SupportedUICultures";
        private Hashtable       m_SupportedUICultures;
        /// <summary>
        /// Built once per master page object from the semicolon list in appSettings; a repeated
        /// entry makes Hashtable.Add throw.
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
        }


        /// <summary>
        /// Called when the class is initialized.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Retrieve session-objet. This has the benefit
            // that it is only retrieved once and stored throughout
            // the session.

            sessionInfo = (T)Session[SessionIndex];
            // Creates and stores a new session object on first visit so later pages find it under
            // the same key.
            if (sessionInfo == null)
                Session[SessionIndex] = sessionInfo = new T();

            // Autodetect preferred language... can be overridden by web.config location defaults
            SetupCulture();

            // Invoke the base class
			base.OnInit( e );

            // Needs SetupCulture to have run first so UICulture is set.
            loc = new Localizer(this.GetType().BaseType, sessionInfo.UICulture);

            // Register controls
            if (htmlID == null)
                throw new InvalidOperationException(String.Format("The requested page did not provide the HTMLid attribute."));

            // Check if page is flowing left to right or right to left
            if (sessionInfo.FlowLeftToRight)
                htmlID.Attributes["dir"] = "ltr";
            else
                htmlID.Attributes["dir"] = "rtl";
        }

        /// <summary>Setup the current culture.</summary>
        protected void SetupCulture()
        {
            // Reuses the culture chosen earlier in the session, so the browser language is checked
            // only once per session.
            if (sessionInfo.Culture != null && sessionInfo.UICulture != null)
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = sessionInfo.Culture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = sessionInfo.UICulture;
            }
            else
            {
                sessionInfo.Culture   = null;
                sessionInfo.UICulture = null;

                if (Request.UserLanguages != null)
                {
                    foreach (string language in Request.UserLanguages)
                    {
                        // Drops the quality weight, so "de-DE;q=0.8" becomes "de-DE"; order of the
                        // header decides preference, not the weights.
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
                            sessionInfo.Culture = culture;
                            sessionInfo.UICulture = culture;
                            break;
                        }
                        else if (SupportedUICultures.ContainsKey(culture.Parent.Name))
                        {
                            sessionInfo.Culture = culture;
                            sessionInfo.UICulture = culture.Parent;
                            break;
                        }
                    }
                }
                // If no matching culture found, default to en-us
                if (sessionInfo.Culture == null)
                {
                    // Formats with en-US but shows text in neutral English.
                    CultureInfo culture = new CultureInfo("en-us");
                    sessionInfo.Culture = culture;
                    sessionInfo.UICulture = culture.Parent;
                }
                System.Threading.Thread.CurrentThread.CurrentCulture = sessionInfo.Culture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = sessionInfo.UICulture;

                // Right-to-left is switched on only here for Arabic or Hebrew; nothing sets it
                // back, so a later culture change keeps the earlier direction.
                if (string.Compare(sessionInfo.UICulture.TwoLetterISOLanguageName, "ar", true) == 0 ||
                    string.Compare(sessionInfo.UICulture.TwoLetterISOLanguageName, "he", true) == 0)
                {
                    sessionInfo.FlowLeftToRight = false;
                }
            }
        }

        /// <summary>
        /// Looks up key plus ".Custom", e.g. "Title" reads "Title.Custom"; a null or empty key
        /// returns the default without touching loc.
        /// </summary>
        protected static string GetText(string key, string defaultValue)
        {
            string value = defaultValue;

            if (!String.IsNullOrEmpty(key))
                value = loc.Get(key + ".Custom", defaultValue);

            return value;
        }

    }
}
