using System;
using Fax.Storage;

namespace Fax.Configuration
{
    /// <summary>
    /// Text and images for the product's branding and its event log.
    /// </summary>
    [CLSCompliant(true)]
    public interface IOemInfo
    {
        String Copyright
        {
            get;
        }

        String Publisher
        {
            get;
        }

        String EventLogName
        {
            get;
        }

        String ProductName
        {
            get;
        }

        String ProductNameShort
        {
            get;
        }

        String DefaultProductFolder
        {
            get;
        }

        String DefaultProgramGroup
        {
            get;
        }

        String KnowledgeBaseUrl
        {
            get;
        }

        SerializableIcon ServiceIcon
        {
            get;
        }

        SerializableBitmap SmallLogo
        {
            get;
        }
    }
}
