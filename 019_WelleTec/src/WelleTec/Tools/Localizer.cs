/*
 * Looks up translated strings through one static LocalizationProvider and applies them to WinForms
 * control trees and ASP.NET pages. Keys are built from a prefix, normally the simple name of a
 * type, joined by dots to a control name and a property name. Each lookup also passes a module
 * key, normally the type's namespace. Every lookup goes through the private static Get, which
 * returns the reference text passed in when no provider is set or the provider finds nothing. The
 * provider must therefore be assigned before anything is localized.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Diagnostics;

namespace WelleTec.Tools.Localization
{
    public class Localizer
    {
        private static LocalizationProvider provider;

        public static LocalizationProvider ApplicationLocalizationProvider
        {
            get { return provider; }
            set { provider = value; }
        }

        /// <summary>
        /// Takes its context from the stack: frame 1 is the method that called this constructor,
        /// and its declaring type supplies the module and the prefix. If the constructor is reached
        /// through a helper method, the helper's type is used instead.
        /// </summary>
        public Localizer()
        {
            StackFrame sf = new StackFrame(1, false);
            MethodBase localMethod = sf.GetMethod();
            Type context = localMethod.DeclaringType;
            init(context, CultureInfo.CurrentUICulture);
        }

        public Localizer(Type context)
        {
            init(context, CultureInfo.CurrentUICulture);
        }

        public Localizer(Type context, CultureInfo culture)
        {
            init(context, culture);
        }

        /// <summary>
        /// Example: for a context type Foo in namespace A.B, ModuleKey becomes "A.B" and KeyPrefix
        /// becomes "Foo".
        /// </summary>
        private void init(Type context, CultureInfo culture)
        {
            m_moduleKey = getModule(context);
            m_keyPrefix = getPrefix(context);
            m_culture = culture;
        }

        #region Populate interface

        private string m_moduleKey;

        #region Public properties

        public string ModuleKey
        {
            get { return m_moduleKey; }
            set { m_moduleKey = value; }
        }

        private string m_keyPrefix;

        public string KeyPrefix
        {
            get { return m_keyPrefix; }
            set { m_keyPrefix = value; }
        }

        private CultureInfo m_culture;

        public CultureInfo Culture
        {
            get { return m_culture; }
            set { m_culture = value; }
        }

        #endregion

        #endregion

        #region Get
        /// <summary>
        /// Get translation for key. If not found return <c>referenceValue</c>
        ///  back.
        /// </summary>
        public string Get(string key, string referenceValue)
        {
            // Example: with KeyPrefix "Foo" and key "Title", the provider is asked for "Foo.Title"
            // in module ModuleKey, using this instance's culture.
            return Get(makeFullKey(m_keyPrefix, key), referenceValue, m_culture, m_moduleKey);
        }

        /// <summary>
        /// Get translation for key. If not found return <c>referenceValue</c>
        /// back.
        /// </summary>
        public string Get(string key, string referenceValue, CultureInfo culture)
        {
            return Get(makeFullKey(m_keyPrefix, key), referenceValue, culture, m_moduleKey);
        }

        /// <summary>
        /// Get translation for key. If not found return <c>referenceValue</c>
        /// back.
        /// </summary>
        /// <param name="context">Cs file calling. module is derived from namespace, 
        /// prefix derived from the class name.</param>
        public static string Get(Type context, string key, string referenceValue)
        {
            return Get(makeFullKey(context, key), referenceValue, CultureInfo.CurrentUICulture, getModule(context));
        }

        public static string Get(Type context, string key, string referenceValue, CultureInfo culture)
        {
            if (context == null) throw new ArgumentNullException("context");
            return Get(makeFullKey(context, key), referenceValue, culture, getModule(context));
        }

        /// <summary>
        /// Null arguments throw ArgumentNullException. A null or empty result from the provider
        /// counts as not found.
        /// </summary>
        private static string Get(string fullKey, string referenceValue, CultureInfo culture, string moduleKey)
        {
            if (fullKey == null) throw new ArgumentNullException("fullKey");
            if (referenceValue == null) throw new ArgumentNullException("referenceValue");
            if (culture == null) throw new ArgumentNullException("culture");
            if (moduleKey == null) throw new ArgumentNullException("moduleKey");

            string value = null;
            
            if (provider != null)
                value = provider.Find(fullKey, referenceValue, culture, moduleKey);
            
            if (!string.IsNullOrEmpty(value))
            {    
                // Turns the two-character sequences backslash-n and backslash-t stored in a
                // translation into a real newline and tab, so "A\\nB" becomes two lines. The
                // reference value is returned as it is, without this replacement.
                value = value.Replace("\\n", "\n");
                value = value.Replace("\\t", "\t");            
            }
            else // When all else fails, return the reference.
                value = referenceValue;

            return value;
        }
        #endregion

        #region Localize method
        public static void Localize(System.Windows.Forms.Control control)
        {
            Localize(control, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// The top-level control's type name becomes the key prefix for the whole tree, and its
        /// namespace becomes the module. That control also serves as help provider, but only if it
        /// implements IHelpProvider.
        /// </summary>
        public static void Localize(System.Windows.Forms.Control control, CultureInfo culture)
        {
            WelleTec.Tools.UI.IHelpProvider help = control as WelleTec.Tools.UI.IHelpProvider;

            LocalizeTree(control, getPrefix(control.GetType()), help,
                culture, getModule(control.GetType()));
        }

        /// <summary>
        /// Keys take the form prefix.controlName.propertyName, for example MainForm.okButton.Text.
        /// The prefix stays the form's type name at every depth, so names have to be unique across
        /// the whole tree for keys not to collide. A control with an empty name is skipped together
        /// with all of its children.
        /// </summary>
        private static void LocalizeTree(System.Windows.Forms.Control ctrl, 
            string keyPrefix, 
            WelleTec.Tools.UI.IHelpProvider help,
            CultureInfo culture,
            string moduleKey)
        {
            // Anonymous controls have no name! skip 'em.
            if (ctrl.Name != null && ctrl.Name != string.Empty)
            {
                // Checks every public string property. A property is localized when it carries
                // Localizable(true), inherited attributes included, or when it is Text on a
                // control that is not one of the three listed types.
                PropertyInfo[] properties = ctrl.GetType().GetProperties();
                foreach (PropertyInfo pi in properties)
                {
                    if (pi.PropertyType.Equals(typeof(string)))
                    {
                        bool bLocalizable = false;

                        object[] attributes =
                            pi.GetCustomAttributes(typeof(LocalizableAttribute), true);
                        foreach (LocalizableAttribute attr in attributes)
                        {
                            if (attr.IsLocalizable)
                            {
                                bLocalizable = true;
                                break;
                            }
                        }

                        // Always localize "Text" if it's not a TextBox or ComboBox
                        if ((bLocalizable || (pi.Name == "Text" &&
                                              !(ctrl is System.Windows.Forms.DateTimePicker) &&
                                              !(ctrl is System.Windows.Forms.TextBox) &&
                                              !(ctrl is System.Windows.Forms.ComboBox))) 
                            // NOTE: The above are the types whose text value is set dynamically
                            )
                        {
                            string value = (string)(pi.GetValue(ctrl, null));
                            // Empty values are never looked up. A non-empty value is passed as the
                            // reference, so it stays in place when no translation exists.
                            if (!string.IsNullOrEmpty(value))
                            {
                                value = Get(keyPrefix + "." + ctrl.Name + "." + pi.Name,
                                            value, culture, moduleKey);

                                if (value != null)
                                    pi.SetValue(ctrl, value, null);
                            }
                        }
                    }
                }

                // find and replace the helptext, if appropriate.
                if (help != null)
                {
                    // Help text uses the key prefix.controlName.HelpText and is written back only
                    // when the provider returned non-empty text for this control.
                    string s = help.GetHelpText(ctrl);
                    if (!string.IsNullOrEmpty(s))
                    {
                        s = Get(keyPrefix + "." + ctrl.Name + ".HelpText", s, culture,
                                moduleKey);
                        if (s != null)
                            help.SetHelpText(ctrl, s);
                    }
                }

                // recurse
                foreach (System.Windows.Forms.Control c2 in ctrl.Controls)
                {
                    bool bLocalizeThis = true;

                    // Look at the containing class for placeholder attributes on this
                    // control. This prevents us re-assigning button text for select,
                    // etc.
                    FieldInfo fi = GetFieldForControl(c2);
                    // Only a Localizable(false) attribute on the field holding the child stops the
                    // recursion. Localizable(true), or no attribute at all, keeps the default of
                    // localizing.
                    if (fi != null)
                        foreach (LocalizableAttribute attr in fi.GetCustomAttributes(typeof(LocalizableAttribute), false))
                        {
                            if (!attr.IsLocalizable)
                            {
                                bLocalizeThis = false;
                                break;
                            }
                        }

                    if (bLocalizeThis)
                        LocalizeTree(c2, keyPrefix, help, culture, moduleKey);
                }
            }
        }

        /// <summary>
        /// Walks up from the child's parent to the root and returns the first instance field,
        /// public or not, whose name equals the child's Name. A match is by name only, and private
        /// fields declared on a base class of an ancestor are not found by this lookup.
        /// </summary>
        private static FieldInfo GetFieldForControl(System.Windows.Forms.Control child)
        {
            for (System.Windows.Forms.Control parent = child.Parent; parent != null; parent = parent.Parent)
            {
                FieldInfo fi = parent.GetType().GetField(child.Name, BindingFlags.Default | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (fi != null)
                    return fi;
            }

            return null;
        }
        #endregion

        #region LocalizeWebPage
        public static void LocalizeWebPage(Page page, CultureInfo culture)
        {
            // NOTE: We're really doing the BaseType here because we're compiling into an
            // assembly and the calling page is a derivative (hopefully!) But we need for the
            // type info to represent the scanned assembly page.ex to calculate keyprefix.
            string moduleKey = page.GetType().BaseType.Namespace;
            // Example: for a page whose base class is Site.Pages.Login, the module is "Site.Pages"
            // and the prefix is "Login". Only the page's direct children are passed here, and each
            // of them then recurses.
            string keyPrefix = page.GetType().BaseType.Name;

            // Walk the page's controls and localize them if relevant
            for (int i = 0; i < page.Controls.Count; i++)
                LocalizeWebControl(page.Controls[i], keyPrefix, culture, moduleKey, true);
        }

        private static void LocalizeWebControl(System.Web.UI.Control webControl,
            string prefix, CultureInfo culture, string moduleKey, bool localizeChildren)
        {
            // Built before the ID check; when the ID is empty it is never used, because that
            // control is skipped while its children are still visited.
            string keyPrefix = prefix + '.' + webControl.ID;

            if (!string.IsNullOrEmpty(webControl.ID)) // Bail if control has no ID
            {
                GridView gv = webControl as GridView;
                if (gv != null)
                {
                    // The header text itself is part of the key: grid "ordersGrid" with header
                    // "Date" under prefix "Login" looks up "Login.ordersGrid.Date", so changing a
                    // header changes its key.
                    DataControlFieldCollection fields = gv.Columns;
                    foreach (DataControlField columnField in fields)
                    {
                        if (!string.IsNullOrEmpty(columnField.HeaderText))
                        {
                            string newHeaderText = Get(keyPrefix + '.' + columnField.HeaderText,
                                                       columnField.HeaderText, culture, moduleKey);
                            if (!string.IsNullOrEmpty(newHeaderText))
                                columnField.HeaderText = newHeaderText;
                        }

                        // Take care of command fields.
                        CommandField cf = columnField as CommandField;
                        if (cf != null)
                        {
                            // Command texts use fixed English references and keys shared by every
                            // command field in the grid. They are assigned even when the field
                            // already had other text.
                            cf.SelectText = Get(keyPrefix + ".Select.Text", "Select", culture, moduleKey);
                            cf.DeleteText = Get(keyPrefix + ".Delete.Text", "Delete", culture, moduleKey);
                            cf.EditText = Get(keyPrefix + ".Edit.Text", "Edit", culture, moduleKey);
                            cf.InsertText = Get(keyPrefix + ".Insert.Text", "Insert", culture, moduleKey);
                        }
                    }
                } else
                {
                    // Look inside the control for Text (if it's not a TextBox) and ToolTip
                    PropertyInfo[] properties = webControl.GetType().GetProperties();
                    foreach (PropertyInfo pi in properties)
                    {
                        // && binds tighter than ||, so this reads as (Text and not a TextBox) or
                        // ToolTip. The TextBox test compares the simple type name, so a subclass
                        // with any other name still has its Text localized.
                        if (pi.Name == "Text" && webControl.GetType().Name != "TextBox" || pi.Name == "ToolTip")
                        {
                            string s = pi.GetValue(webControl, null) as string;

                            if (!string.IsNullOrEmpty(s))
                            {
                                s = Get(keyPrefix + "." + pi.Name, s, culture,
                                              moduleKey);

                                if (s != null)
                                    pi.SetValue(webControl, s, null);
                            }
                        }
                    }
                }
            }


            // Recurse children, if appropriate
            if (localizeChildren && webControl.HasControls())
                for (int i = 0; i < webControl.Controls.Count; i++)
                    LocalizeWebControl(webControl.Controls[i], prefix, culture, moduleKey, true);
        }
        #endregion

        #region Utilities
        private static string makeFullKey(Type context, string key)
        {
            return  makeFullKey(getPrefix(context), key);
        }

        private static string makeFullKey(string prefixKey, string key)
        {
            return prefixKey + "." + key;
        }

        private static string getModule(Type context)
        {
            return context.Namespace;
        }

        /// <summary>
        /// Only the simple type name is used, so two types with the same name in different
        /// namespaces share key prefixes and are told apart only by the module key.
        /// </summary>
        private static string getPrefix(Type context)
        {
            return context.Name;
        }

        #endregion
    }
}
