using Microsoft.Win32;
using RecoStar;
using RecoStar.Parameter;
using RecoStar.Parameter.Imaging;
using RecoStar.Result.Parser;
using RecoStar.Runtime;
using WelleTec.Tools.Bump;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Performance;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using EFileTypes = OCEBaseClass.EFileTypes;
using eSupportedInputTypes = OCEBaseClass.eSupportedInputTypes;
using IOCEBase = OCEBaseClass.IOCEBase;

namespace OCEBaseClass
{
    // Delegate defined for callback notification procedure
    public delegate void ResultCallback(string errorString);

    // The supported out file types based on the enumeration defined in
    // the Command & Control Document.
    public enum EFileTypes
    {
        OCR_OUTPUTFORMAT_ASCII_STANDARD = 0,
        OCR_OUTPUTFORMAT_RTF = 1,
        USER_ROUTEFMT_PDFSRCH = 11
    }

    // The supported input types based on the enumeration defined in the
    // Command and Control Document.
    public enum eSupportedInputTypes
    {
        OCR_TIFF = 0,
        OCR_301 = 1,
        // Passed by RecoStarModule: the file is used as it is, like a TIFF.
        UNKNOWN = -1
    }

    [ClassInterface(ClassInterfaceType.None)]
    [Guid("21CA2B1F-CA9D-487C-AB16-9D099255F90A")]
    public class OCEBase : IOCEBase
    {
        private static readonly EzTrace trace = new EzTrace("OCRConversion", "Base Class");

        // The folder containing the images to enhance
        private readonly WelleTec.Tools.IO.PhysicalFolder physicalImageFolder;

        // The coversheet file, if one is to be included.
        private readonly string mCoversheetFile;

        // The source file
        private string mStrSrcFile;

        // The destination file
        private string mStrDstFile;

        // The first page to be converted.
        private short mStartPage;

        // The last page to be converted.
        private short mEndPage;

        // The file type of the source file. See enumeration above.
        private eSupportedInputTypes mEInputFileType;

        // The desired file type. See enumeration above.
        private EFileTypes mEDstFileType;

        // The countryId to use.
        private string mStrCountry;

        // The Fax Server callback function
        private ResultCallback mCallback;

        // The name of the application calling this class instance.
        private string mStrCallingApp;

        protected PProject MProject;

        private DefaultMessageHandler messageHandler;
        private static bool mBRsoLicenseLoaded;

        // Constants for file location & project names
        private const string RECOSTAR_LICENSE_FILE = @"\WorkSrv\CDT\RecoStar\Bin\RSO2-NET.501";
        private const string RECOSTAR_PROJECT_FILE = @"\WorkSrv\CDT\RecoStar\WelleTec_FullPageOCR\FullPageOCR.rsp";
        private const string RECOSTAR_PROJECT_FILE_BARCODE = @"\WorkSrv\CDT\RecoStar\WelleTec_FullPageOCR\FullPageOCR_Barcode.rsp";
        private const string RECOSTAR_PROJECT_FILE_ENHANCEDDOCS = @"\WorkSrv\CDT\RecoStar\WelleTec_FullPageOCR\EnhancedDocuments.rsp";
        private const string OCR_TEMP_DIR = @"\WorkSrv\OCR_TEMP\";
        private const string OCR_TEMP_EXT = ".OCRTMP.";

        // A private copy of the project file.
        private string mPrivateProjectFileCopy = "";

        /// <summary>
        ///  WelleTec Fax Server variation of the constructor.
        /// </summary>
        /// <param name="strSrc">Parameter 1 -the full path and filename of the input file to the converter extension.</param>
        /// <param name="strDst">Parameter 2 -the full path and filename for the output file of the conversion. (Extension name will be added with the DstFileType)</param>
        /// <param name="startPage">Parameter 3 -the starting page number of the input file to be converted.</param>
        /// <param name="endPage">Parameter 4 -the ending page number of the input file to be converted.</param>
        /// <param name="inputFileType">Parameter 5 -the input file type of the conversion. See the list of values for DSTFILETYPE in the APPENDIX.</param>
        /// <param name="iDstFileType">Parameter 6 -the desired output file type (See list of possible values above).</param>
        /// <param name="strCountry">Parameter 7 -the two-letter country code that represents the language to be used by OmniPage for the conversion.</param>
        /// <param name="callbackDelegate">Parameter 8 -the WelleTec Fax Server callback function required to return status information to Fax Server. The callback function is passed in “*cp”.</param>
        /// <param name="strCallingApp">Parameter 9 -the name of the application launching this routine (for checkpointing).</param>
        public OCEBase(string strSrc, string strDst, short startPage, short endPage,
                       eSupportedInputTypes inputFileType, int iDstFileType, string strCountry,
                       ResultCallback callbackDelegate, string strCallingApp)
        {
            trace.Info("OCEBase Constructor");

            mStrSrcFile = strSrc;
            mStrDstFile = strDst;
            mStartPage = startPage;
            mEndPage = endPage;
            mEInputFileType = inputFileType;

            mEDstFileType = (EFileTypes)iDstFileType;

            // Any value other than RTF or searchable PDF falls back to plain ASCII text, so an
            // unknown or out-of-range output code never reaches the conversion steps.
            if (mEDstFileType != EFileTypes.OCR_OUTPUTFORMAT_RTF && mEDstFileType != EFileTypes.USER_ROUTEFMT_PDFSRCH)
                mEDstFileType = EFileTypes.OCR_OUTPUTFORMAT_ASCII_STANDARD;

            mStrCountry = strCountry;
            mCallback = callbackDelegate;
            mStrCallingApp = strCallingApp;
        }

        /// <summary>
        ///  WelleTec Fax Server variation of the constructor, including support for Enhanced Document generation.
        /// </summary>
        /// <param name="imageDir">Parameter 0 -the full path of the temporary directory where enhanced images will be stored.</param>
        /// <param name="strSrc">Parameter 1 -the full path and filename of the input file to the converter extension.</param>
        /// <param name="strDst">Parameter 2 -the full path and filename for the output file of the conversion. (Extension name will be added with the DstFileType)</param>
        /// <param name="startPage">Parameter 3 -the starting page number of the input file to be converted.</param>
        /// <param name="endPage">Parameter 4 -the ending page number of the input file to be converted.</param>
        /// <param name="inputFileType">Parameter 5 -the input file type of the conversion. See the list of values for DSTFILETYPE in the APPENDIX.</param>
        /// <param name="iDstFileType">Parameter 6 -the desired output file type (See list of possible values above).</param>
        /// <param name="strCountry">Parameter 7 -the two-letter country code that represents the language to be used by OmniPage for the conversion.</param>
        /// <param name="callbackDelegate">Parameter 8 -the WelleTec Fax Server callback function required to return status information to Fax Server. The callback function is passed in “*cp”.</param>
        /// <param name="strCallingApp">Parameter 9 -the name of the application launching this routine (for checkpointing).</param>
        public OCEBase(string imageDir, string strSrc, string strDst, short startPage, short endPage,
                       eSupportedInputTypes inputFileType, int iDstFileType, string strCountry,
                       ResultCallback callbackDelegate, string strCallingApp)
            : this(strSrc, strDst, startPage, endPage, inputFileType, iDstFileType, strCountry, callbackDelegate, strCallingApp)
        {
            trace.Info("OCEBase Constructor with imageDir");
            // The folder is created only by this constructor, and only this constructor turns on
            // image enhancement. The other constructors leave physicalImageFolder null and
            // enhancement off.
            this.physicalImageFolder = new WelleTec.Tools.IO.PhysicalFolder(imageDir);
            this.IsImageEnhancementEnabled = true;
        }

        /// <summary>
        ///  WelleTec Fax Server variation of the constructor, including support for coversheets.
        /// </summary>
        /// <param name="strSrc">Parameter 1 -the full path and filename of the input file to the converter extension.</param>
        /// <param name="strDst">Parameter 2 -the full path and filename for the output file of the conversion. (Extension name will be added with the DstFileType)</param>
        /// <param name="startPage">Parameter 3 -the starting page number of the input file to be converted.</param>
        /// <param name="endPage">Parameter 4 -the ending page number of the input file to be converted.</param>
        /// <param name="inputFileType">Parameter 5 -the input file type of the conversion. See the list of values for DSTFILETYPE in the APPENDIX.</param>
        /// <param name="iDstFileType">Parameter 6 -the desired output file type (See list of possible values above).</param>
        /// <param name="strCountry">Parameter 7 -the two-letter country code that represents the language to be used by OmniPage for the conversion.</param>
        /// <param name="callbackDelegate">Parameter 8 -the WelleTec Fax Server callback function required to return status information to Fax Server. The callback function is passed in “*cp”.</param>
        /// <param name="strCallingApp">Parameter 9 -the name of the application launching this routine (for checkpointing).</param>
        /// <param name="coversheetFile">Parameter 10 -the name of the WelleTec cover sheet included in the Searchable PDF.</param>
        public OCEBase(string strSrc, string strDst, short startPage, short endPage,
                       eSupportedInputTypes inputFileType, int iDstFileType, string strCountry,
                       ResultCallback callbackDelegate, string strCallingApp, string coversheetFile)
            : this(strSrc, strDst, startPage, endPage, inputFileType, iDstFileType, strCountry, callbackDelegate, strCallingApp)
        {
            trace.Info("OCEBase Constructor with coversheet");
            // A non-empty cover sheet is converted and added ahead of the source pages in
            // BuildFileList, so it becomes the first page of the output.
            mCoversheetFile = coversheetFile;
        }

        // *********************************************************************
        /// <summary>
        ///  Non-WelleTec Fax Server variation of the constructor.
        /// </summary>
        public OCEBase()
        {
            trace.Info("OCEBase Constructor");

            mStrSrcFile = string.Empty;
            mStrDstFile = string.Empty;
            // The page range defaults to the single page 1. The source file, destination file and
            // country are empty until they are set through the properties or the Set methods.
            mStartPage = 1;
            mEndPage = 1;
            mEDstFileType = EFileTypes.OCR_OUTPUTFORMAT_ASCII_STANDARD;
            mStrCountry = string.Empty;
            mCallback = null;
            mStrCallingApp = string.Empty;
        }

        // *********************************************************************
        public string SrcFile
        {
            get
            {
                return mStrSrcFile;
            } // Get
            set
            {
                mStrSrcFile = value;
            }
        }

        public string DstFile
        {
            get
            {
                return mStrDstFile;
            } // Get

            set
            {
                mStrDstFile = value;
            }
        }

        public short StartPage
        {
            get
            {
                return mStartPage;
            } // Get

            set
            {
                mStartPage = value;
            }
        }

        public short EndPage
        {
            get
            {
                return mEndPage;
            } // Get

            set
            {
                mEndPage = value;
            }
        }

        public eSupportedInputTypes InputFileType
        {
            get
            {
                return mEInputFileType;
            }
            set
            {
                mEInputFileType = value;
            }
        } // InputFileType

        public EFileTypes DstFileType
        {
            get
            {
                return mEDstFileType;
            } // Get
            set
            {
                mEDstFileType = value;
            }
        } // DstFileType

        public string Country
        {
            get
            {
                return mStrCountry;
            } // Get
            set
            {
                mStrCountry = value;
            }
        } // Country

        public string CallingApp
        {
            get
            {
                return mStrCallingApp;
            } // Get
            set
            {
                mStrCallingApp = value;
            }
        } // CallingApp

        public ResultCallback Callback
        {
            set
            {
                mCallback = value;
            } // Set
        } // Callback

        private bool IsSecurePDFEnabled { get; set; }
        private bool IsImageEnhancementEnabled { get; set; }
        private bool IsBarcodeEnabled { get; set; }
        // *********************************************************************

        #region "Set Methods"

        /// <summary>
        ///  In cases where OCEBase is implemented as a COM object, these methods will be
        ///  the proxy methods used to dynamically call the specific OCRExtensions.
        /// </summary>
        public void SetSrcFile(string setValue)
        {
            mStrSrcFile = setValue;
        }

        public void SetDstFile(string setValue)
        {
            mStrDstFile = setValue;
        }

        public void SetStartPage(short setValue)
        {
            mStartPage = setValue;
        }

        public void SetEndPage(short setValue)
        {
            mEndPage = setValue;
        }

        /// <summary>
        /// The short is cast straight to the enum without a range check. Unlike the constructor,
        /// SetDstFileType does not fall back to ASCII for unknown values.
        /// </summary>
        public void SetInputFileType(short setValue)
        {
            mEInputFileType = (eSupportedInputTypes)setValue;
        }

        public void SetDstFileType(short setValue)
        {
            mEDstFileType = (EFileTypes)setValue;
        }

        public void SetCountry(string setValue)
        {
            mStrCountry = setValue;
        }

        public void SetCallingApp(string setValue)
        {
            mStrCallingApp = setValue;
        }
        #endregion

        #region "Public Methods"

        /// <summary>
        /// Performs the entire OCR Process
        ///   InitRecoStar
        ///   PerformOCR (image enhancement when enabled, LoadProject, DoOCR)
        /// </summary>
        public bool RecoStarConvert()
        {
            bool bReturn = false;

            try
            {
                trace.Info("OCE Base Conversion has started.");

                // The license and feature flags must be read before the project is chosen, because
                // IsBarcodeEnabled decides which project file is loaded.
                if (!InitRecoStar())
                {
                    trace.Error("InitRecoStar Failed");
                }
                else
                {
                    // PerformOCR builds the file list, runs the image enhancement when the imageDir
                    // constructor enabled it, then the OCR, and deletes the temporary page files.
                    bReturn = PerformOCR();
                }

                trace.Info("OCE Base has ended normally");
            }
            catch (Exception ex)
            {
                trace.Error($"OCE Base ended in failure. Catch message = {ex.Message}");
            }
            finally
            {
                // Term and Dispose always run here, even after an exception, so the engine project
                // does not outlive the conversion. MProject is nulled so a later call starts
                // fresh.
                if (MProject != null)
                {
                    trace.Info("OCE Base cleanup");
                    MProject.Term();
                    MProject.Dispose();
                    MProject = null;
                }
            }
            GC.Collect();

            return bReturn;
        }

        #endregion

        #region "Protected Methods"
        /// <summary>
        /// Loads the RecoStar license file, if not already loaded, and reads
        /// the licensed Barcode and Searchable PDF features.
        /// </summary>
        protected bool InitRecoStar()
        {
            string recoStarError = "";

            // load license
            if (!mBRsoLicenseLoaded)
            {
                // load License file
                string prjDirLicense = ProductInfo.GetBaseFolder(String.Empty) + RECOSTAR_LICENSE_FILE;
                if (!File.Exists(prjDirLicense))
                {
                    string errMsg = String.Format("InitRecoStar - Load License file: Licence file {0} not found.", prjDirLicense);
                    trace.Error(errMsg);
                    mCallback?.Invoke(errMsg);
                    return false;
                }

                try
                {
                    RecoStar.Runtime.RSOLicense.LoadFromFile(prjDirLicense);
                    mBRsoLicenseLoaded = true;
                }
                catch (Exception ex)
                {
                    GetError(ref recoStarError);
                    string errMsg = String.Format("InitRecoStar - Failed RSOLicense LoadFromFile: message = {0}; exception = {1}", recoStarError, ex.Message);
                    trace.Error(errMsg);
                    mCallback?.Invoke("RecoStar License Load Error: " + errMsg);
                    return false;
                }

            }

            // Registry.GetValue returns null when the key itself is missing, and ToString would
            // then throw here. That exception is not caught inside this method.
            LicensedFeatures bumpLicensedFeatures = BumpDll.GetBumpChunk(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WelleTec\Install", "RFServerName", string.Empty).ToString()).GetLicensedFeatures();
            // Are the WelleTec licensing settings configured to enable
            // the Barcode feature?
            this.IsBarcodeEnabled = bumpLicensedFeatures.BarcodeEnabled;
            trace.Info(String.Format("Barcode is {0}.  Version'{1}'", (this.IsBarcodeEnabled ? "enabled" : "disabled"), bumpLicensedFeatures.LicenseVersion));

            // Are the WelleTec licensing settings configured to enable Secure PDFs?
            this.IsSecurePDFEnabled = bumpLicensedFeatures.SPDFEnabled;
            trace.Info(String.Format("Searchable PDF is {0}.  Version'{1}'", (this.IsSecurePDFEnabled ? "enabled" : "disabled"), bumpLicensedFeatures.LicenseVersion));
            trace.Info($"InitRecoStar - Succeeded");
            return true;
        }

        // **************************************************************************
        /// <summary>
        /// Runs the image enhancement, if enabled, and then the OCR of the image file
        /// specified in the mStrSrcFile property, writing the results to the file name
        /// specified by mStrDstFile. Each step loads its project into MProject via LoadProject.
        /// </summary>
        protected bool PerformOCR()
        {
            bool returnStatus = false;

            trace.Info($"PerformOCR - IN:{mStrSrcFile} OUT:{mStrDstFile}");

            PFileList fileList = null;

            try
            {
                // Add input files to file list
                fileList = BuildFileList();

                // Enhancement runs first and loads its own project into MProject. The OCR step
                // then replaces that project, and the same file list is used for both passes.
                if (this.IsImageEnhancementEnabled)
                {
                    string projectFilename = Path.GetFullPath(ProductInfo.GetBaseFolder(String.Empty) + RECOSTAR_PROJECT_FILE_ENHANCEDDOCS);

                    if (!LoadProject(projectFilename))
                    {
                        trace.Error("LoadProject Failed");
                    }
                    else if (DoImageEnhancement(fileList))
                    {
                        trace.Info("DoImageEnhancement Succeeded");
                        // Success of enhancement sets returnStatus. The OCR step below resets it,
                        // so the final result depends on the OCR step.
                        returnStatus = true;
                    }
                    else
                    {
                        trace.Error("DoImageEnhancement Failed");
                    }
                }

                // Do OCR
                {
                    returnStatus = false;
                    string projectFilename;
                    if (this.IsBarcodeEnabled)
                        projectFilename = Path.GetFullPath(ProductInfo.GetBaseFolder(String.Empty) + RECOSTAR_PROJECT_FILE_BARCODE);
                    else
                        projectFilename = Path.GetFullPath(ProductInfo.GetBaseFolder(String.Empty) + RECOSTAR_PROJECT_FILE);

                    // A second LoadProject replaces MProject without calling Term or Dispose on
                    // the enhancement project.
                    if (!LoadProject(projectFilename))
                    {
                        trace.Error("LoadProject Failed");
                    }
                    else if (DoOCR(fileList))
                    {
                        trace.Info("DoOCR Succeeded");
                        returnStatus = true;
                    }
                    else
                    {
                        trace.Error("DoOCR Failed");
                    }
                }
            }
            catch (Exception ex)
            {
                trace.Error($"OCE Base ended in failure. Catch message = {ex.Message}");
            }

            // Delete intermediate files
            if (null != fileList)
            {
                CleanupFileList(fileList);
            }

            return returnStatus;
        }

        protected bool LoadProject(string projectFilename)
        {
            string recoStarMsg = "";
            PString countryName = null;
            LoadImageOperator loadImgOperator = null;
            if (!new FileInfo(projectFilename).Exists)
            {
                string errMsg = $"InitRecoStar - Cannot find project file {projectFilename}.";
                trace.Error(errMsg);
                mCallback?.Invoke("RecoStar Project Load: " + errMsg);
                return false;
            }

            try
            {
                trace.Info($"InitRecoStar - Using project {projectFilename}");
                // A new message handler is registered on every load. DoOCR and DoImageEnhancement
                // unregister it in their finally blocks, so each load must be followed by one of
                // them.
                messageHandler = new DefaultMessageHandler();
                messageHandler.Register();
                MProject = PProject.LoadFromFile(projectFilename);

                if (MProject == null)
                {
                    GetError(ref recoStarMsg);
                    string errMsg = "InitRecoStar - Failed Project LoadFromFile:" + recoStarMsg;
                    trace.Error(errMsg);
                    mCallback?.Invoke("Project LoadFromFile: " + errMsg);
                    return false;
                }

                // Check project requirements
                if (!MProject.CheckRequirements())
                {
                    GetError(ref recoStarMsg);
                    string errMsg = "InitRecoStar - Failed Project CheckRequirements:" + recoStarMsg;
                    trace.Error(errMsg);
                    mCallback?.Invoke("Project CheckRequirements: " + errMsg);
                    return false;
                }


                // Set the current Country name
                countryName = MProject.Operator.get_Member("Country") as PString;
                // The country is changed only if the project exposes a "Country" member of string
                // type. Otherwise the project's own setting is kept without any message.
                if (countryName != null)
                {
                    trace.Info($"Country switched from {countryName} to {mStrCountry} ");
                    countryName.StringValue = mStrCountry;
                }

                //Allowing RecoStar to determine DPI fixes a
                //crash involving non-standard DPI images.
                loadImgOperator = (LoadImageOperator)MProject.get_Member("Operator").get_Member("ImageProcessing").get_Member("ImageSourceOperator");
                // UnifyResolution is turned on so the engine decides the image resolution itself.
                // This lets fax pages with non-standard DPI be processed.
                loadImgOperator.UnifyResolution = true;

                // Save the new project file
                mPrivateProjectFileCopy = projectFilename + "." + mStrCallingApp;
                try
                {
                    FileInfo pfi = new FileInfo(mPrivateProjectFileCopy);
                    if (pfi.Exists && pfi.IsReadOnly)
                    {
                        // A read-only copy left from an earlier run is made writable first.
                        // Otherwise File.Copy with overwrite would throw on it.
                        pfi.IsReadOnly = false;
                    }
                }
                catch (Exception issue)
                {
                    Console.WriteLine(issue.Message);
                    string errMsg = $"Project File Swap Failed: {issue.Message}";
                    trace.Error(errMsg);

                    mCallback?.Invoke("InitRecoStar Security Exception: " + errMsg);
                    return false;
                }
                // The base project is copied first and then overwritten by SaveToFile. The copy on
                // disk therefore carries the country and resolution changes that the batch
                // operator reads.
                File.Copy(projectFilename, mPrivateProjectFileCopy, true);
                MProject.SaveToFile(mPrivateProjectFileCopy);
            }
            catch (Exception ex)
            {
                string errMsg = $"InitRecoStar - Failed:{ex.Message}";
                trace.Error(errMsg);

                mCallback?.Invoke("InitRecoStar Exception: " + errMsg);
                return false;
            }
            finally
            {
                // These wrappers are released on every path, but MProject itself stays loaded for
                // the following Do step.
                countryName?.Dispose();
                loadImgOperator?.Dispose();
            }

            trace.Info($"InitRecoStar - Succeeded");
            return true;
        }

        // **************************************************************************
        /// <summary>
        /// Converts the image file specified in the mStrSrcFile property, and writes
        /// the results to the file name specified by mStrDstFile. The project was
        /// loaded beforehand by LoadProject, which also saved the private project copy
        /// used by the batch operator.
        /// </summary>
        protected bool DoOCR(PFileList fileList)
        {
            trace.Info($"DoOCR - IN:{mStrSrcFile} OUT:{mStrDstFile}");

            bool returnStatus = true;
            string recoStarMsg = "";
            string bdFilename = string.Empty;
            string outputName = mStrDstFile;
            // Check that Searchable PDF is enabled before performing any conversions
            if (mEDstFileType == EFileTypes.USER_ROUTEFMT_PDFSRCH && !this.IsSecurePDFEnabled)
            {
                trace.Info($"DoOCR - Exiting because Searchable PDF has been disabled.");
                return false;
            }

            Profile.ResultsCollection timeresults = new Profile.ResultsCollection();
            // The profile timer is assumed to start on construction. It is suspended after the
            // batch finishes to log the total time for all pages.
            Profile timer = new Profile("OCR Pages", timeresults);

            using (BatchOperator batchOperator = new BatchOperator())
            {
                try
                {
                    if (mEDstFileType == EFileTypes.USER_ROUTEFMT_PDFSRCH)
                    {
                        // Create SavePdf operator
                        SavePdfOperator savePDFOperator = batchOperator.InsertSavePdfOperator();
                        // Raw is the image-selection value handed to the PDF writer, and the PDF
                        // version is fixed at 1.5.
                        savePDFOperator.ImageSelection = SavePdfOperator.EImageSelection.Raw;
                        savePDFOperator.PDFVersion = SavePdfOperator.EPDFVersion.v1_5;
                    }
                    else
                    {
                        // Create temporary ASCII file name.
                        outputName = Path.Combine(ProductInfo.GetBaseFolder(String.Empty) + OCR_TEMP_DIR,
                            Path.GetFileName(mStrDstFile) + ".tof");

                        // Add an operator to save Full Text
                        batchOperator.InsertSaveTextOperator();

                        // Add an operator to save Binary and SourceImage
                        SaveBdOperator saveBdOp = batchOperator.InsertSaveBdOperator();
                        // The .bd result file sits in the temp folder and is named after the
                        // source file. The barcode results are read from it after Work and then
                        // deleted.
                        bdFilename = ProductInfo.GetBaseFolder(String.Empty) + OCR_TEMP_DIR + Path.GetFileName(mStrSrcFile) + ".bd";
                        saveBdOp.FileName = bdFilename;
                    }

                    // Check and make sure the file exists...
                    FileInfo info = new FileInfo(mPrivateProjectFileCopy);
                    // A missing project copy only clears returnStatus. Work still runs, and a
                    // success there does not reset the false value.
                    if (!info.Exists)
                    {
                        string errMsg = $"DoOCR - Cannot find project file {mPrivateProjectFileCopy}";
                        trace.Error(errMsg);
                        mCallback?.Invoke("project File Open: " + errMsg);
                        returnStatus = false;
                    }

                    // Configure the batch operator
                    batchOperator.ProjectFileName = mPrivateProjectFileCopy;
                    batchOperator.OutputFileName = mStrDstFile;
                    // The second assignment replaces the first, so the batch output always goes to
                    // outputName. For PDF, outputName still equals mStrDstFile.
                    batchOperator.OutputFileName = outputName;

                    // Eliminates the per-page statistics that ended up in the ASCII output
                    batchOperator.ProcessCount = BatchOperator.EProcessCount.Single;

                    // Check the batch operator requirements
                    if (!batchOperator.CheckRequirements())
                    {
                        GetError(ref recoStarMsg);
                        string errMsg = "Batch Operator CheckRequirements: " + recoStarMsg;
                        trace.Error(errMsg);
                        mCallback?.Invoke(errMsg);
                        returnStatus = false;
                    }

                    // Initialize the batch operator
                    if (!batchOperator.Init())
                    {
                        GetError(ref recoStarMsg);
                        string errMsg = "Batch Operator Initialize: " + recoStarMsg;
                        trace.Error(errMsg);
                        mCallback?.Invoke(errMsg);
                        returnStatus = false;
                    }

                    bool work = batchOperator.Work(fileList, false);

                    string bcResults = "";
                    // bdFilename stays empty for PDF output, so File.Exists is false and the
                    // barcode pass is skipped for searchable PDFs.
                    if (work && File.Exists(bdFilename))
                    {
                        using (Batch batch = Batch.LoadFromFile(bdFilename))
                        {
                            // enumerate Batch class to print informations
                            for (int i = 0; i < batch.Count; i++)
                            {
                                // enumerate ReadAreas and print informations of BarCodes class
                                foreach (ReadAreaParser readArea in batch.get_Document(i).ReadAreas)
                                {
                                    // bcResults is reset only for the area named "BarCodeField".
                                    // In other areas barcode text keeps adding to the previous
                                    // string, and the text so far is reported once per area.
                                    if (readArea.Name == "BarCodeField")
                                        bcResults = $"BarCodeField='{readArea.Info}'.";
                                    foreach (BarCodeParser barCode in readArea.BarCodes)
                                    {
                                        bcResults += $" Text={barCode.Text} Type={barCode.Type}\r\n";
                                    }
                                    trace.Info(bcResults);
                                    mCallback?.Invoke(bcResults);
                                }
                            }
                        }
                        File.Delete(bdFilename);
                    }

                    if (!work)
                    {
                        GetError(ref recoStarMsg);
                        string errMsg = "Batch Operator Work: " + recoStarMsg;
                        trace.Error(errMsg);
                        mCallback?.Invoke(errMsg);
                        // Throwing here skips the text reformatting. The catch below turns the
                        // exception into a false return, and the finally block still terminates
                        // the operator.
                        throw new ApplicationException(errMsg);
                    }

                    // Concatenate the OCR pages in the temporary output into the final destination file.
                    if (mEDstFileType != EFileTypes.USER_ROUTEFMT_PDFSRCH)
                    {
                        int iCnt = 1;
                        StringBuilder sb = new StringBuilder();
                        if (mEDstFileType == EFileTypes.OCR_OUTPUTFORMAT_RTF)
                        {
                            sb.Append("{\\rtf1\\ansi\\deff0");
                        }
                        string strText = File.ReadAllText(outputName);
                        for (int i = 0; i < strText.Length; i++)
                        {
                            char ch = strText[i];
                            // Character 12 is the form feed that separates pages in the text
                            // output. Each one becomes a numbered divider, so "A\fB" gives "A",
                            // then "----(1)----", then "B".
                            if (ch == 12)
                            {
                                sb.AppendLine(
                                    $"{(mEDstFileType == EFileTypes.OCR_OUTPUTFORMAT_RTF ? @"\page\pard " : "")}-----------------------({iCnt++})-------------------------{(mEDstFileType == EFileTypes.OCR_OUTPUTFORMAT_RTF ? @"\par " : "")}");
                            }
                            else if (ch == '\n' && mEDstFileType == EFileTypes.OCR_OUTPUTFORMAT_RTF)
                            {
                                sb.Append(@"\pard ");
                            }
                            else if (ch == '\r' && mEDstFileType == EFileTypes.OCR_OUTPUTFORMAT_RTF)
                            {
                                sb.Append(@"\par ");
                            }
                            else if (mEDstFileType == EFileTypes.OCR_OUTPUTFORMAT_RTF && (ch == '{' || ch == '}' || ch == '\\'))
                            {
                                sb.Append('\\').Append(ch);
                            }
                            else if (mEDstFileType == EFileTypes.OCR_OUTPUTFORMAT_RTF && ch > 127)
                            {
                                sb.Append(@"\u").Append((int)(short)ch).Append('?');
                            }
                            else
                            {
                                // Other text characters are copied as they are.
                                sb.Append(ch);
                            }
                        }
                        if (mEDstFileType == EFileTypes.OCR_OUTPUTFORMAT_RTF)
                        {
                            sb.Append("}");
                        }

                        File.WriteAllText(mStrDstFile, sb.ToString());
                        File.Delete(outputName);
                    }
                }
                catch (Exception ex)
                {
                    string errMsg = ex.Message;
                    trace.Info($"DoOCR error: {errMsg}");
                    returnStatus = false;
                }
                finally
                {
                    // messageHandler is the one registered by the last LoadProject. If LoadProject
                    // was never called it is null, and this line throws out of the finally block.
                    batchOperator.Term();
                    messageHandler.Unregister();
                }
            }

            timer.Suspend();
            double elapsedMinutes = timer.Duration.TotalMinutes;
            double elapsedSeconds = timer.Duration.TotalSeconds;
            // fileList must not be null here, because the page count is read after the batch
            // finishes.
            trace.Info($"*TIME* {fileList.Items.Count} pages took {elapsedMinutes:N1} Minutes({elapsedSeconds:N1} Seconds) to be processed");

            return returnStatus;
        }

        protected bool DoImageEnhancement(PFileList fileList)
        {
            trace.Info($"DoImageEnhancement - IN:{mStrSrcFile} OUT:{mStrDstFile}");

            bool returnStatus = true;
            string recoStarMsg = "";
            string bdFilename = string.Empty;


            Profile.ResultsCollection timeresults = new Profile.ResultsCollection();
            Profile timer = new Profile("OCR Pages", timeresults);

            using (BatchOperator batchOperator = new BatchOperator())
            {
                try
                {
                    if (mEDstFileType == EFileTypes.USER_ROUTEFMT_PDFSRCH)
                    {
                        // Create SavePdf operator
                        SavePdfOperator savePDFOperator = batchOperator.InsertSavePdfOperator();
                        savePDFOperator.ImageSelection = SavePdfOperator.EImageSelection.Raw;
                        savePDFOperator.PDFVersion = SavePdfOperator.EPDFVersion.v1_5;
                    }
                    else
                    {
                        // Add an operator to save Full Text
                        batchOperator.InsertSaveTextOperator();

                        // Add an operator to save Binary and SourceImage
                        SaveBdOperator saveBdOp = batchOperator.InsertSaveBdOperator();
                        bdFilename = ProductInfo.GetBaseFolder(String.Empty) + OCR_TEMP_DIR + Path.GetFileName(mStrSrcFile) + ".bd";
                        saveBdOp.FileName = bdFilename;
                    }

                    // Check and make sure the file exists...
                    FileInfo info = new FileInfo(mPrivateProjectFileCopy);
                    if (!info.Exists)
                    {
                        string errMsg = $"DoImageEnhancement - Cannot find project file {mPrivateProjectFileCopy}";
                        trace.Error(errMsg);
                        mCallback?.Invoke("project File Open: " + errMsg);
                        returnStatus = false;
                    }

                    // Configure the batch operator
                    batchOperator.ProjectFileName = mPrivateProjectFileCopy;
                    // Enhancement writes through OutputFileName directly. The per-page images are
                    // saved separately from the .bd results below.
                    batchOperator.OutputFileName = mStrDstFile;

                    // Eliminates the per-page statistics that ended up in the ASCII output
                    batchOperator.ProcessCount = BatchOperator.EProcessCount.Single;

                    // Check the batch operator requirements
                    if (!batchOperator.CheckRequirements())
                    {
                        GetError(ref recoStarMsg);
                        string errMsg = "Batch Operator CheckRequirements: " + recoStarMsg;
                        trace.Error(errMsg);
                        mCallback?.Invoke(errMsg);
                        returnStatus = false;
                    }

                    // Initialize the batch operator
                    if (!batchOperator.Init())
                    {
                        GetError(ref recoStarMsg);
                        string errMsg = "Batch Operator Initialize: " + recoStarMsg;
                        trace.Error(errMsg);
                        mCallback?.Invoke(errMsg);
                        returnStatus = false;
                    }

                    bool work = batchOperator.Work(fileList, false);

                    // For searchable PDF targets no .bd file is written, so no enhanced page
                    // images are saved in that case.
                    if (work && File.Exists(bdFilename))
                    {
                        using (Batch batch = Batch.LoadFromFile(bdFilename))
                        {
                            // Page numbering starts at 1 and is turned into an image extension by
                            // the fax API. Each page is saved as the destination name plus "_enh"
                            // with that extension.
                            int pageNumber = 1;
                            // enumerate Batch class to print informations
                            for (int i = 0; i < batch.Count; i++)
                            {
                                DocumentParser enhancedImage = batch.get_Document(i);
                                string enhancedFileName = "";
                                bool didSave = false;
                                try
                                {
                                    StringBuilder pageNum = new StringBuilder(10);
                                    WelleTec.Api.Common.RFApi32.RFaxIntToImageExtVoid((uint)pageNumber++, pageNum);
                                    enhancedFileName = (Path.ChangeExtension(mStrDstFile + "_enh", pageNum.ToString()));
                                    trace.Info($"Image Enhancement is attempting to save the result file '{enhancedFileName}'.");
                                    // A failed save for one page is logged and the loop continues,
                                    // so the other pages are still written and returnStatus is not
                                    // changed.
                                    didSave = enhancedImage.SaveResultImageToFile(enhancedFileName);
                                    if (!didSave)
                                        trace.Error($"Image Enhancement failed to save the result file '{enhancedFileName}', and is gracefully exiting.");
                                }
                                catch (Exception e)
                                {

                                    trace.Error($"OCR cannot save the result file '{enhancedFileName}':'{didSave}'. {e.Message}");
                                }
                            }
                        }
                        File.Delete(bdFilename);
                    }

                    if (!work)
                    {
                        GetError(ref recoStarMsg);
                        string errMsg = "Batch Operator Work: " + recoStarMsg;
                        trace.Error(errMsg);
                        mCallback?.Invoke(errMsg);
                        throw new ApplicationException(errMsg);
                    }
                }
                catch (Exception ex)
                {
                    string errMsg = ex.Message;
                    trace.Info($"DoImageEnhancement error: {errMsg}");
                    returnStatus = false;
                }
                finally
                {
                    batchOperator.Term();
                    messageHandler.Unregister();
                }
            }

            timer.Suspend();
            double elapsedMinutes = timer.Duration.TotalMinutes;
            double elapsedSeconds = timer.Duration.TotalSeconds;
            trace.Info($"*TIME* {fileList.Items.Count} pages took {elapsedMinutes:N1} Minutes({elapsedSeconds:N1} Seconds) to be processed");

            return returnStatus;
        }


        // **************************************************************************
        protected PFileList BuildFileList()
        {
            // Reference RecoStar pointer to process the image in memory.
            string recoStarMsg = "";
            PFileList fileList = new PFileList();
            string baseFolder, filenameFrom;

            // Add coversheet first, if specified
            if (!string.IsNullOrEmpty(mCoversheetFile))
            {
                trace.Info($"PerformEnhanceDocument - Adding coversheet '{mCoversheetFile}' to list for Searchable PDF");
                baseFolder = ProductInfo.GetBaseFolder(String.Empty) + OCR_TEMP_DIR;
                fileList.RootDirectory = baseFolder;
                filenameFrom = baseFolder + Path.GetFileName(mCoversheetFile) + ".OCRTMP" + ".300";

                WelleTec.Api.Common.RFApi32.RFaxG3ToTIFF(mCoversheetFile + ".301", 1, null, 0, filenameFrom, null, null);
                // The ":1" suffix selects page 1 of the named file. CleanupFileList strips it off
                // again before deleting the file.
                string file = $"{filenameFrom}:{1}";
                if (!fileList.AddFile(file))
                {
                    GetError(ref recoStarMsg);
                    string errMsg = "File List AddFile(coversheet): " + recoStarMsg;
                    trace.Error(errMsg);
                    mCallback?.Invoke(errMsg);
                    throw new ApplicationException(errMsg);
                }
            }

            // Add source document
            for (int i = mStartPage; i <= mEndPage; i++)
            {
                // convert G3 formatted input pages to TIFF
                if (mEInputFileType == eSupportedInputTypes.OCR_301)
                {
                    StringBuilder tiffImageExt = new StringBuilder(10);
                    // Each G3 page is stored as a separate file whose extension comes from the
                    // page number. The same extension names the converted TIFF in the temp folder.
                    WelleTec.Api.Common.RFApi32.RFaxIntToImageExtVoid((uint)i, tiffImageExt);
                    baseFolder = ProductInfo.GetBaseFolder(String.Empty) + OCR_TEMP_DIR;

                    fileList.RootDirectory = baseFolder;
                    filenameFrom = baseFolder + Path.GetFileName(mStrSrcFile) + OCR_TEMP_EXT + tiffImageExt;

                    // The temp folder is created only on the G3 path. TIFF input is used in place
                    // and never copied into the temp folder.
                    if (!Directory.Exists(baseFolder))
                    {
                        DirectoryInfo tempDir = new DirectoryInfo(baseFolder);
                        trace.Info($"PerformOCR - Creating {baseFolder}");
                        tempDir.Create();
                    }

                    trace.Info($"PerformOCR - Page {i} {filenameFrom}");

                    WelleTec.Api.Common.RFApi32.RFaxG3ToTIFF(mStrSrcFile + "." + tiffImageExt, 1, null, 0, filenameFrom, null, null);
                }
                else
                {
                    // For TIFF input every iteration adds the same file, each with the page
                    // number of that iteration.
                    filenameFrom = mStrSrcFile;
                }

                // Add the file to the file list
                string file = $"{filenameFrom}:{(mEInputFileType == eSupportedInputTypes.OCR_301 ? 1 : i)}";
                if (!fileList.AddFile(file))
                {
                    GetError(ref recoStarMsg);
                    string errMsg = "File List AddFile: " + recoStarMsg;
                    trace.Error(errMsg);
                    mCallback?.Invoke(errMsg);
                    throw new ApplicationException(errMsg);
                }
            }
            return fileList;
        }

        protected void CleanupFileList(PFileList fileList)
        {
            for (int i = 0; i < fileList.Items.Count; i++)
            {
                // Every list entry is looked up in the temp folder by file name, so TIFF inputs
                // outside that folder are not deleted here unless a file of the same name exists
                // there.
                string pathname = ProductInfo.GetBaseFolder(String.Empty) + OCR_TEMP_DIR + fileList.Items.get_PFileListItem(i).FileName;
                int iIdx = pathname.LastIndexOf(":", StringComparison.Ordinal);
                // The check on index 3 keeps a drive-letter colon such as "C:\" from being taken
                // as the page suffix. Only a later colon is treated as the ":page" part and cut
                // off.
                if (iIdx > 3)
                {
                    pathname = pathname.Substring(0, iIdx);
                }
                if (File.Exists(pathname))
                {
                    File.Delete(pathname);
                }
            }
        }


        // *********************************************************
        static void GetError(ref string strErrorMessage)
        {
            // A null reference is left as null. Any other value, including an empty string, is
            // replaced by the engine's last error text or by a generic message.
            if (strErrorMessage != null)
            {
                // Decode the error message
                strErrorMessage = DefaultMessageHandler.GetErrorDescription();
                if (strErrorMessage.Length == 0)
                {
                    strErrorMessage = "Unknown error occurred";
                }
            }

        } // GetError
        #endregion
    } // OCEBase
} // namespace
