/*
 * Holds the fixed identity of an application: a localized display name plus the names used for its
 * event source, program folder and data folder. Both constructors only assign, and the private
 * setters keep an instance unchanged after construction.
 */
using System.Xml.Serialization;
using Fax.Localization;
using Fax.Storage;

namespace Fax.Applications
{
    /// <summary>
    ///     Information about an AlraVia application that is available immediately and in every environment
    /// </summary>
    public class AppCoreInfo
    {
        public AppCoreInfo(LocalizedString displayName, string eventSourceName, string programFolderName, string dataFolderName)
        {
            DisplayName = displayName;
            EventSourceName = eventSourceName;
            ProgramFolderName = programFolderName;
            DataFolderName = dataFolderName;
        }

        /// <summary>
        /// The copy shares the same LocalizedString and string references as the source and does
        /// not clone them.
        /// </summary>
        public AppCoreInfo(AppCoreInfo other)
            : this(other.DisplayName, other.EventSourceName, other.ProgramFolderName, other.DataFolderName)
        {
        }

        public LocalizedString DisplayName { get; private set; }

        public string EventSourceName { get; private set; }

        public string ProgramFolderName { get; private set; }

        public string DataFolderName { get; private set; }
    }
}
