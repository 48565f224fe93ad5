/*
 * Settings object that XmlSerializer fills for debug-only client behaviour. XmlSerializer keeps
 * these constructor defaults for any element that is missing from the file.
 */
using System.Xml.Serialization;

namespace Fax.Applications
{
    public class ClientDebugSettings
    {
        public ClientDebugSettings() 
        {
            ApiHostMachineName = "LocalHost";
            // A serialized CultureNames element replaces this whole array and does not merge with
            // it.
            CultureNames = new[] { "en", "en-US", "en-AU", "ar", "ar-EG", "es", "es-ES", "fr", "fr-CA", "fr-FR", "ru", "ru-RU", "zh-CN", "zh-Hans", "zh-CHS", "tr", "tr-TR", "de", "de-DE" };
            LoginUsername = "";
            LoginPassword = "";
            EnableWindowsAuthTest = false;
            EnableAutoLogin = false;
        }

        public string ApiHostMachineName { get; set; }

        [XmlArray (ElementName = "CultureNames")]
        public string[] CultureNames { get; set; }

        public string LoginUsername { get; set; }

        public string LoginPassword { get; set; }

        public bool EnableAutoLogin { get; set; }

        public bool EnableWindowsAuthTest { get; set; }
    }
}
