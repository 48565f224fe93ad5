/*
 * Wraps the RegistryUtil write, read and delete calls so each is first logged at Info level.
 * Localizer.Get takes a resource key and an English fallback text, and its placeholders are then
 * filled with string.Format.
 */
using System;
using System.Runtime.Remoting;
using System.Windows.Forms;
using WelleTec.Install.Base;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Security;

namespace WelleTec.Install.Base
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Utility
    {
        private static readonly Localizer loc = new Localizer();

        [System.Runtime.InteropServices.ComVisible(false)]
        public static void WriteRegistryValue(string path, string name, System.Object value, EzTrace trace)
        {
            string s = loc.Get("WritingRegistryValue", "Writing registry key '{0}' name '{1}' value '{2}.");
            s = string.Format(s, path, name, value);
            trace.Info(s);
            // The log line is written before the write, so it appears even if
            // RegistryUtil.SetValue then fails.
            WelleTec.Tools.Registry.RegistryUtil.SetValue(path, name, value);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public static T ReadRegistryValue<T>(string path, string name, T defaultValue, EzTrace trace)
        {
            string s = loc.Get("ReadingRegistryValue", "Reading registry key '{0}' name '{1}'.");
            s = string.Format(s, path, name);
            trace.Info(s);

            T t = WelleTec.Tools.Registry.RegistryUtil.GetValue(path, name, defaultValue);
            // Logged a second time after the read, so the trace shows the value actually returned
            // to the caller.
            s = loc.Get("ReadRegistryValue", "Read registry key '{0}' name '{1}', got value {2}.");
            s = string.Format(s, path, name, t);
            trace.Info(s);
            return t;
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public static void DeleteRegistryValue(string path, string name, EzTrace trace)
        {
            string s = loc.Get("DeletingRegistryValue", "Deleting registry key '{0}' name '{1}'.");
            s = string.Format(s, path, name);
            trace.Info(s);

            // As with the write, the message is logged before RegistryUtil.Delete runs.
            WelleTec.Tools.Registry.RegistryUtil.Delete(path, name);
        }
    }
}
