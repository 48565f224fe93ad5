/*
 * Read-only OEM branding values, mostly strings: names, folder, program group and knowledge base
 * URL. It adds a service icon and a small logo in serializable image types from Fax.Storage.
 */
namespace Fax.Configuration
{
    using Fax.Storage;

    using System;


    [CLSCompliant(true)]
    public interface IOemInfo
    {
        string Copyright { get; }
        string Publisher { get; }

        string EventLogName { get; }

        string ProductName { get; }
        string ProductNameShort { get; }
        string DefaultProductFolder { get; }

        string DefaultProgramGroup { get; }
        string KnowledgeBaseUrl { get; }


        SerializableIcon ServiceIcon { get; }
        SerializableBitmap SmallLogo { get; }
    }
}
