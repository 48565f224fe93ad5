/*
 * Two-way lookup between file extensions and MIME content types, built once from a fixed table in
 * the static constructor. Each table row is copied into two dictionaries, and when a key repeats
 * only its first row is kept, so the table's order decides reverse lookups. The public lookups
 * lowercase their input with the invariant culture before searching and return the caller's
 * default, null unless given, when nothing matches.
 */
using System;
using System.Collections.Generic;

namespace Fax.Web
{
    public static class ContentTypeHelper
    {
        /// <summary>
        /// Source table read by the static constructor; extensions carry their leading dot and
        /// every entry is lowercase, which the lookups' ToLowerInvariant relies on.
        /// </summary>
        private static readonly List<Mapping> Mappings;

        /// <summary>
        /// Extension to content type, one entry per distinct extension.
        /// </summary>
        private static readonly Dictionary<string, string> ExtensionToContentType;
        /// <summary>
        /// Content type to extension; several extensions share a type, so only the first listed
        /// survives: image/jpeg gives .jpg, image/tiff gives .tif and text/plain gives .ini.
        /// </summary>
        private static readonly Dictionary<string, string> ContentTypeToExtension;
        /// <summary>
        /// Immutable extension and content type pair, used only as a table row.
        /// </summary>
        private struct Mapping
        {
            private readonly string extension;
            private readonly string contentType;
            public Mapping(string extension, string contentType)
            {
                this.extension = extension;
                this.contentType = contentType;
            }
            public string Extension
            {
                get { return extension; }
            }
            public string ContentType
            {
                get { return contentType; }
            }
        }

        /// <summary>
        /// Runs once, before the first access to any static member, so both dictionaries are filled
        /// before any lookup.
        /// </summary>
        static ContentTypeHelper()
        {
            // See http://www.webmaster-toolkit.com/mime-types.shtml for the complete list

            Mappings = new List<Mapping>
                       {
                           new Mapping(".jpg", "image/jpeg"),
                           new Mapping(".jpeg", "image/jpeg"),
                           new Mapping(".png", "image/png"),
                           new Mapping(".tif", "image/tiff"),
                           new Mapping(".tiff", "image/tiff"),

                           new Mapping(".ini", "text/plain"),
                           new Mapping(".txt", "text/plain"),

                           new Mapping(".pdf", "application/pdf"),

                           new Mapping(".doc", "application/msword"),
                           new Mapping(".dot", "application/msword"),
                           new Mapping(".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document"),
                           new Mapping(".dotx", "application/vnd.openxmlformats-officedocument.wordprocessingml.template"),
                           new Mapping(".docm", "application/vnd.ms-word.document.macroenabled.12"),
                           new Mapping(".dotm", "application/vnd.ms-word.template.macroenabled.12"),

                           new Mapping(".xls", "application/vnd.ms-excel"),
                           new Mapping(".xlt", "application/vnd.ms-excel"),
                           new Mapping(".xla", "application/vnd.ms-excel"),
                           new Mapping(".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"),
                           new Mapping(".xltx", "application/vnd.openxmlformats-officedocument.spreadsheetml.template"),
                           new Mapping(".xlsm", "application/vnd.ms-excel.sheet.macroenabled.12"),
                           new Mapping(".xltm", "application/vnd.ms-excel.template.macroenabled.12"),
                           new Mapping(".xlam", "application/vnd.ms-excel.addin.macroenabled.12"),
                           new Mapping(".xlsb", "application/vnd.ms-excel.sheet.binary.macroenabled.12"),

                           new Mapping(".ppt", "application/vnd.ms-powerpoint"),
                           new Mapping(".pot", "application/vnd.ms-powerpoint"),
                           new Mapping(".pps", "application/vnd.ms-powerpoint"),
                           new Mapping(".ppa", "application/vnd.ms-powerpoint"),
                           new Mapping(".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation"),
                           new Mapping(".potx", "application/vnd.openxmlformats-officedocument.presentationml.template"),
                           new Mapping(".ppsx", "application/vnd.openxmlformats-officedocument.presentationml.slideshow"),
                           new Mapping(".ppam", "application/vnd.ms-powerpoint.addin.macroenabled.12"),
                           new Mapping(".pptm", "application/vnd.ms-powerpoint.presentation.macroenabled.12"),
                           new Mapping(".potm", "application/vnd.ms-powerpoint.template.macroenabled.12"),
                           new Mapping(".ppsm", "application/vnd.ms-powerpoint.slideshow.macroenabled.12"),

                           new Mapping(".xps", "application/vnd.ms-xpsdocument"),

                           new Mapping(".pcl", "application/vnd.hp-pcl"),

                           new Mapping(".rtf", "application/rtf"),

                           new Mapping(".123", "application/vnd.lotus-1-2-3"),

                           new Mapping(".ps", "application/postscript"),

                           new Mapping(".htm", "text/html"),
                           new Mapping(".mht", "message/rfc822"),
                       };

            ExtensionToContentType = new Dictionary<string, string>();
            ContentTypeToExtension = new Dictionary<string, string>();

            foreach (var fileTypeMapping in Mappings)
            {
                // The guard keeps Add from throwing ArgumentException on a repeated key; a
                // repeated extension would keep its first content type.
                if (!ExtensionToContentType.ContainsKey(fileTypeMapping.Extension))
                {
                    ExtensionToContentType.Add(fileTypeMapping.Extension, fileTypeMapping.ContentType);
                }

                // Same first-wins rule for the reverse map, where repeats do occur, e.g. .doc and
                // .dot both give application/msword and .doc is kept.
                if (!ContentTypeToExtension.ContainsKey(fileTypeMapping.ContentType))
                {
                    ContentTypeToExtension.Add(fileTypeMapping.ContentType, fileTypeMapping.Extension);
                }
            }
        }

        /// <summary>
        /// extension must include the dot and must not be null, since ToLowerInvariant is called on
        /// it; ".PDF" gives application/pdf, while "pdf" or ".html" give defaultContentType.
        /// </summary>
        public static string GetContentTypeFromExtension(string extension, string defaultContentType = null)
        {
            extension = extension.ToLowerInvariant();
            string contentType;
            return ExtensionToContentType.TryGetValue(extension, out contentType) ? contentType : defaultContentType;
        }

        /// <summary>
        /// Matches the whole string, so a value with parameters such as "text/html; charset=utf-8"
        /// is not found and defaultExtension is returned, while "TEXT/HTML" gives .htm.
        /// </summary>
        public static string GetExtensionFromContentType(string contentType, string defaultExtension = null)
        {
            contentType = contentType.ToLowerInvariant();
            string extension;
            return ContentTypeToExtension.TryGetValue(contentType, out extension) ? extension : defaultExtension;
        }

        /// <summary>
        /// Exposes the reverse dictionary's live key collection, so each content type appears once,
        /// in an order the Dictionary contract does not promise.
        /// </summary>
        public static IEnumerable<string> KnownContentTypes => ContentTypeToExtension.Keys;
    }
}
