/*
 * Wraps RegistryUtil's read, write and delete calls so that each one is first announced in the
 * trace log through a localized message with the key path and value name.
 */
using System.Management;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Registry;

namespace WelleTec.Install.Base
{
    //
    // Some Utilities for Installer
    //
    public class Utility
    {
        private static readonly Localizer loc = new Localizer();

        /// <summary>
        /// Logs before writing, so the trace shows the attempted key and value even when SetValue
        /// throws.
        /// </summary>
        public static void WriteRegistryValue(string path, string name, object value, EzTrace trace)
        {
            string strMessage = loc.Get("WritingRegistryValue", "Writing registry key '{0}' name '{1}' value '{2}.");
            strMessage = string.Format(strMessage, path, name, value);

            trace.Info(strMessage);
            RegistryUtil.SetValue(path, name, value);
        }

        /// <summary>
        /// Logs twice: first the key and name, then whatever GetValue returned for the given
        /// default, so the trace shows what the caller actually received.
        /// </summary>
        public static T ReadRegistryValue<T>(string path, string name, T defaultValue, EzTrace trace)
        {
            string strMessage = loc.Get("ReadingRegistryValue", "Reading registry key '{0}' name '{1}'.");
            strMessage = string.Format(strMessage, path, name);

            trace.Info(strMessage);

            T val = RegistryUtil.GetValue<T>(path, name, defaultValue);

            strMessage = loc.Get("ReadRegistryValue", "Read registry key '{0}' name '{1}', got value {2}.");
            strMessage = string.Format(strMessage, path, name, val);

            trace.Info(strMessage);

            return val;
        }

        /// <summary>
        /// Logs the key path and value name before RegistryUtil deletes that named value.
        /// </summary>
        public static void DeleteRegistryValue(string path, string name, EzTrace trace)
        {
            string strMessage = loc.Get("DeletingRegistryValue", "Deleting registry key '{0}' name '{1}'.");
            strMessage = string.Format(strMessage, path, name);

            trace.Info(strMessage);
            RegistryUtil.Delete(path, name);
        }
    }
}
