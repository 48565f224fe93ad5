/*
 * Static helpers shared by the service's operations: they write one audit row per API call, copy
 * fax cover and body page images from the fax server into a new temp folder, get unique server
 * file names, and turn native fax error codes and Entity Framework exceptions into WCF faults. The
 * two methods that call the fax server each open a NativeApiHandle for the local machine and
 * dispose it before returning. The class has no fields of its own, so its methods can be called in
 * any order. The TranslateSqlException overloads return the fault for the caller to throw, while
 * ThrowWelleTecException throws it itself.
 */
using System;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using static GrapplerService.Audit;
using Fax.IO;
using Grappler;
using static Grappler.GrapplerFaults;
using WelleTec.Api.Common;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Registry;

namespace GrapplerService
{
    public class ServiceHelper
    {
        /// <summary>
        /// Writes the audit data.
        /// </summary>
        /// <param name="auditAction">The action.</param>
        /// <param name="auditType">Type of the audit.</param>
        /// <param name="auditedValue">The audited value.</param>
        public static void WriteAuditData(GrappleApiPrincipal principal, AuditActions auditAction, AuditType auditType = AuditType.None, string auditedValue = "")
        {
            // audit everything that the API does except the "RFINLUSER" queue requests, these really spam the audit table and do nothing useful except make audit hard to look at.
            if ((string.Compare(principal.Identity.Name, "RFINLUSER", StringComparison.InvariantCultureIgnoreCase) == 0) ||
                (string.Compare(principal.Identity.Name, "CXONECALLRECEIVE", StringComparison.InvariantCultureIgnoreCase) == 0))
            {
                // The comparisons ignore case, so either account name in any casing skips auditing
                // and opens no database connection.
                return;
            }

            var configlocation = Path.Combine(ProductInfo.GetBaseRegKey(""), "Faxserver");
            // The registry value must hold GUID text, because it is parsed into the row's
            // ServerGUID below.
            var server = RegistryUtil.GetValue<string>(configlocation, "ServerGUID", "");

            using (var db = new WelleTecEntities(true))
            {
                // The audited value and the creator are stored in upper case, and an empty or null
                // value is stored as an empty string. AuditType.None is stored as an empty type.
                var audit = new Audit
                {
                    ServerGUID = new Guid(server), Action = auditAction.ToString(),
                    AuditedType = auditType == AuditType.None ? "" : auditType.ToString(),
					AuditedValue = string.IsNullOrEmpty(auditedValue) ? "" : auditedValue.ToUpperInvariant(),
                    Creator = principal.Identity.Name.ToUpperInvariant(),
                    CreationTime = DateTime.UtcNow
                };
                db.Audits.Add(audit);
                // Each audit is saved at once in its own context, so a failed save throws to the
                // API call that asked for the audit.
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Page numbers are zero-based, and when the document has a cover, page 0 is the cover. The
        /// returned folder holds the cover image, if asked for, and then one image per body page.
        /// </summary>
        public static FileHelper.TempFolder LoadTempImages(Document document, int startPage, int numPages, bool useEnhancedImage)
        {
            var tempFolder = FileHelper.GetTempFolder(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()),
                true);
            using (var rfHandle = new NativeApiHandle(Environment.MachineName))
            {
                if (document.HasCover)
                {
                    // Cover sheet
                    if (startPage == 0)
                    {
                        // With a cover, startPage 0 and numPages 3, the cover counts as one page,
                        // so the loop below reads body pages 1 and 2.
                        numPages -= 1;
                        string coverSheetFile301Name = Path.ChangeExtension(document.FCSFile, "301");
                        string coverSheetFile300Name = Path.ChangeExtension(document.FCSFile, "300");

                        // The enhanced read passes the companion 300 file as well. If it fails,
                        // the legacy read takes only the 301 file from the user folder.
                        var result00 = RFApi32.RFaxFileRead2((uint) rfHandle,
                            useEnhancedImage ? RFApi32.LOGDIR.ENH : RFApi32.LOGDIR.USERNAME,
                            coverSheetFile301Name,
                            tempFolder, coverSheetFile300Name);
                        if (result00 != 0)
                        {
                            result00 = RFApi32.RFaxFileRead((uint) rfHandle, RFApi32.LOGDIR.USERNAME, coverSheetFile301Name,
                                tempFolder);
                            if (result00 != 0)
                            {
                                ThrowWelleTecException(result00, "Failed to load FCS image");
                            }
                            // Once the cover has fallen back to legacy, the body pages are also
                            // read only from the user folder.
                            useEnhancedImage = false;
                        }
                    }
                    else
                    {
                        // This shifts from document pages to body pages. For example, startPage 2
                        // and numPages 2 with a cover become body pages 2 and 3 in the loop.
                        startPage -= 1;
                    }
                }

                // Document
                string bodyFilename = document.DocFile.BodyFilename;
                for (uint docPage = (uint)(startPage + 1); docPage <= (startPage + numPages); docPage++)
                {
                    var resultImage = new StringBuilder(5);
                    // The native call writes the image file extension for this body page number
                    // into the small buffer. That extension then replaces the extension of the
                    // body file name.
                    RFApi32.RFaxIntToImageExtVoid(docPage, resultImage);
                    var docImageFilename = Path.ChangeExtension(Path.GetFileName(bodyFilename), resultImage.ToString());

                    var result00 = RFApi32.RFaxFileRead((uint) rfHandle,
                        useEnhancedImage ? RFApi32.LOGDIR.ENH : RFApi32.LOGDIR.USERNAME, docImageFilename,
                        tempFolder);
                    // A failed enhanced read of a body page is retried once from the user folder.
                    // This happens per page, so pages can come from different folders.
                    if (useEnhancedImage && result00 != 0)
                    {
                        // try legacy
                        result00 = RFApi32.RFaxFileRead((uint) rfHandle, RFApi32.LOGDIR.USERNAME, docImageFilename,
                            tempFolder);
                    }
                    if (result00 != 0)
                    {
                        ThrowWelleTecException(result00, "Failed to load BODY image");
                    }
                }
            }
            return tempFolder;
        }

        /// <summary>
        /// This method never returns normally. The native error text, limited by the 32-character
        /// buffer, is appended after the caller's message.
        /// </summary>
        public static void ThrowWelleTecException(uint result, string message)
        {
            StringBuilder buffer = new StringBuilder(32);
            RFApi32.RFaxStringRFaxErr(result, buffer, 32);
            throw new FaultException<GeneralFault>(new GeneralFault(new Exception(message + ". " + buffer)));
        }

        public static FaultException TranslateSqlException(DbUpdateException dbUpdateException, string uniqueValueName)
        {
            // Only an SqlException two levels down the inner-exception chain is translated. Any
            // other shape is rethrown instead of being returned.
            if (dbUpdateException.InnerException == null)
            {
                throw dbUpdateException;
            }

            var sqlException = dbUpdateException.InnerException.InnerException as SqlException;
            if (sqlException == null)
            {
                throw dbUpdateException;
            }

            FaultException checkCustomError = null;
            // SQL Server numbers user-defined errors from 50000 up. If several are present, only
            // the message of the last one is kept in the fault.
            foreach (var error in sqlException.Errors.Cast<SqlError>().Where(error => error.Number >= 50000))
            {
                checkCustomError = new FaultException<GeneralFault>(new GeneralFault(sqlException), error.Message);
            }
            if (checkCustomError != null)
            {
                return checkCustomError;
            }

            switch (sqlException.Number)
            {
                // Numbers -2 and 1205 both become a DataTimeoutFault, and numbers 2601, 2627 and
                // 547 become a UniqueRuleFault that carries the caller's value name.
                case -2:
                    return new FaultException<DataTimeoutFault>(new DataTimeoutFault(sqlException), sqlException.Message);
                case 2601:
                case 2627:
                case 547:
                    return new FaultException<UniqueRuleFault>(new UniqueRuleFault(sqlException, uniqueValueName), sqlException.Message);
                case 1205:
                    return new FaultException<DataTimeoutFault>(new DataTimeoutFault(sqlException), sqlException.Message);
                default:
                    return new FaultException<GeneralFault>(new GeneralFault(sqlException), sqlException.Message);
            }
        }

        public static string GetUniqueServerFileName()
        {
            using (var rfHandle = new NativeApiHandle(Environment.MachineName))
            {
                uint uniqueFileNumber;
                // This asks the fax server for one unique number.
                var result = RFApi32.RFaxGetUniqueFileNumber((uint) rfHandle, 1, out uniqueFileNumber);
                RFApi32.ErrorToEx = result;
                if (result == 0)
                {
                    // The number is formatted as eight lower-case hex digits, so 255 becomes
                    // "000000ff".
                    return uniqueFileNumber.ToString("x8");
                }

                var buffer = new StringBuilder(128);
                RFApi32.RFaxStringRFaxErr(result, buffer, 128);
                throw new InvalidOperationException("Failed to get unique filename. " + buffer);
            }
        }

        public static FaultException TranslateSqlException(DbEntityValidationException dbEntityValidationException)
        {
            var errorMessages = dbEntityValidationException.EntityValidationErrors
                .SelectMany(x => x.ValidationErrors)
                .Select(x => x.ErrorMessage);

            // All validation messages from every entity go into one line. For example, "A" and "B"
            // become "A; B".
            var fullErrorMessage = string.Join("; ", errorMessages);

            return new FaultException<GeneralFault>(new GeneralFault(dbEntityValidationException.GetBaseException()),
                fullErrorMessage);
        }

        /// <summary>
        /// Gets the logical folder
        /// </summary>
        public static ProductInfo.LogicalFolder GetLogicalFolder(string folder)
        {
            ProductInfo.LogicalFolder logicalFolder;
            // The parse ignores case, so "inbox" and "INBOX" give the same member if the enum has
            // one. A name that cannot be parsed becomes a NotSupportedException.
            if (!Enum.TryParse(folder, true, out logicalFolder))
            {
                throw new NotSupportedException(string.Format("Unsupported folder: {0}", folder));
            }
            return logicalFolder;
        }
    }
}
