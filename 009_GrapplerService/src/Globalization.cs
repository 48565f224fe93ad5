/*
 * Holds one localized string: its namespace, key, ISO language name and text data.
 */
namespace GrapplerService
{
    public class Globalization
    {
        public string Namespace { get; set; }
        public string LocKey { get; set; }
        public string IsoLanguageName { get; set; }
        public string Data { get; set; }
    }
}
