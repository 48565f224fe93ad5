/*
 * Stores uploaded bytes in one of the product's logical folders and issues unique file names
 * through the native fax API. Outgoing files pass through a temporary file and the native
 * file-write call. Files for every other folder are written straight to disk, after a check that
 * the name resolves inside the folder root.
 */
using System;
using System.IO;
using System.Text;
using Fax.IO;
using Grappler;
using WelleTec.Tools.Configuration;
using static WelleTec.Api.Common.RFApi32;

namespace GrapplerService
{
    public class GrappleFileService : IGrappleFileService
    {
        public void Put(string folder, string fileName, byte[] data)
        {
            var lf = ServiceHelper.GetLogicalFolder(folder);
            var root = ProductInfo.GetLogicalFolder("", lf);
            if (lf == ProductInfo.LogicalFolder.Outgoing)
            {
                using (var file = FileHelper.GetTempFile())
                {
                    File.WriteAllBytes((string)file, data);
                    using (var h = new NativeApiHandle(Environment.MachineName))
                    {
                        // The native call reads the temporary file and stores it in the outgoing
                        // directory under fileName. A non-zero code is turned into text in a
                        // 128-character buffer and thrown as InvalidOperationException.
                        var ecode = RFaxFileWrite((uint)h, LOGDIR.OUTGOING_DIRECTORY, fileName, (string)file);
                        ErrorToEx = ecode;
                        if (ecode != 0)
                        {
                            var sb = new StringBuilder(128);
                            RFaxStringRFaxErr(ecode, sb, 128);
                            throw new InvalidOperationException("Failed to upload image. " + sb);
                        }
                    }
                }
            }
            else
            {
                File.WriteAllBytes(GetPathInFolder(root, fileName), data);
            }
        }

        private static string GetPathInFolder(string root, string fileName)
        {
            // An empty or null root resolves to the current directory.
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            // The trailing separator stops a sibling such as C:\data2 from passing as C:\data. For
            // example, fileName ..\x.tif under C:\data resolves to C:\x.tif and is rejected. An
            // empty fileName resolves to the root itself and is also rejected.
            var prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? basePath
                : basePath + Path.DirectorySeparatorChar;
            // The comparison ignores case. A rooted fileName replaces basePath in Combine, so it
            // passes only when it already lies under the root.
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("File name must refer to a location inside the folder.", nameof(fileName));
            }
            return fullPath;
        }

        public string GetUniqueFileName()
        {
            uint id;
            using (var h = new NativeApiHandle(Environment.MachineName))
            {
                var ecode = RFaxGetUniqueFileNumber((uint)h, 1, out id);
                ErrorToEx = ecode;
                if (ecode != 0)
                {
                    var sb = new StringBuilder(128);
                    RFaxStringRFaxErr(ecode, sb, 128);
                    throw new InvalidOperationException("Failed to get unique filename. " + sb);
                }
            }
            // Formats the number as eight lowercase hex digits; for example, 255 gives 000000ff.
            return id.ToString("x8");
        }
    }
}
