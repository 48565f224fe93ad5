using System;

namespace WelleTec.Api.Common
{
    /// <summary>
    /// contains file information about a native, which is a command line string
    /// </summary>
    [Serializable]
    public class NativeFileInfo
    {
        /// <summary>
        /// Null when the command line contains no double quote.
        /// </summary>
        public String SystemFileName
        {
            get
            {
                return systemFileName;
            }
        }

        public String OriginalFileName
        {
            get
            {
                return originalFileName;
            }
        }

        public String MediaType
        {
            get
            {
                return mediaType;
            }
        }

        /// <summary>
        /// The fields are set only in the constructor; every property is read-only.
        /// </summary>
        private String systemFileName = null;
        private String originalFileName = null;
        private String mediaType = null;

        /// <summary>
        /// This cmdline will be built by our DownloadAttachInSync class in a proper format, namely:
        /// /SYSFILENAMEPARM="x1" /ORGFILENAMEPARM="x2" /MEDIATYPE="x3"
        /// </summary>
        /// <param name="nativeCmdLine"> </param>
        public NativeFileInfo(String nativeCmdLine)
        {
            // each value sits between a pair of " in the string
            string[] strArray = nativeCmdLine.Split('\"');
            // Quoted values sit at odd split positions: "/A="x1" /B="x2"" splits to [/A=, x1, /B=,
            // x2, ...], so values are at 1, 3 and 5.
            if (strArray.Length > 1)
                systemFileName = strArray[1];

            // Null when fewer than two quoted values are present.
            if (strArray.Length > 3)
                originalFileName = strArray[3];

            // Unlike the two file names, a missing media type becomes an empty string and never
            // null.
            if (strArray.Length > 5)
                mediaType = strArray[5];
            else
                mediaType = String.Empty;       // for non LAN case
        }
    }

    /// <summary>
    /// contains the cmd.fil content, including a bunch of file paths pointint to a native file
    /// </summary>
    public class CMDFileInfo
    {
        public String EmailSender;
        public String EmailSubject;

        /// <summary>
        /// One entry per native attachment that the command file lists.
        /// </summary>
        public System.Collections.Generic.List<NativeFileInfo> NativeDocs;
    }
}
