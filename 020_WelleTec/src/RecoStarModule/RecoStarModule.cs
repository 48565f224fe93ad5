/*
 * Turns a set of dash-prefixed command-line options into one OCR conversion run through the
 * RecoStar API. ParseCommandLine extracts the seven option letters with a regular expression and
 * checks that each was supplied. It then hands the values to doOCEConversion, which builds an
 * OCEBase converter, times the run with Profile and traces the duration. The converter reports its
 * error text through ResultStringCallback into a static field, which doOCEConversion reads after
 * the conversion returns. The explicit IGlobalAppStart.Main lets a host that looks for that
 * interface start the module, and its 1 or 0 result reports success or failure.
 */
namespace RecoStarModule
{
    using WelleTec;
    using WelleTec.Tools.Diagnostics;
    using WelleTec.Tools.Performance;
    using WelleTec.Tools.Types;
    using System;
    using System.Text.RegularExpressions;

    public class RecoStarModule : IGlobalAppStart
    {
        /// <summary>
        /// Shared tracer for the module; the failure path in ParseCommandLine and the timing lines
        /// in doOCEConversion both write to it.
        /// </summary>
        private static EzTrace trace = new EzTrace("OCR Conversion", "RecoStarModule (EDC)");
        /// <summary>
        /// Filled by ResultStringCallback while the converter runs and copied into the out message
        /// afterwards; if the callback never fires, the message is whatever this static held
        /// before, which is null on the first run.
        /// </summary>
        private static string m_OCE_ErrorString;

        /// <summary>
        /// Passed to OCEBase wrapped in its ResultCallback delegate, so this is how the converter's
        /// error text gets back to doOCEConversion.
        /// </summary>
        public static void ResultStringCallback(string errorString)
        {
            m_OCE_ErrorString = errorString;
        }


        /// <summary>
        /// Returns 1 only when all seven options are present, -t holds an accepted value and the
        /// conversion succeeds; every other outcome returns 0. The arguments are rejoined with
        /// spaces before matching, so a path the shell split at a space is matched as one value as
        /// long as all its characters are in the regex class.
        /// </summary>
        public static int ParseCommandLine(string[] args)
        {
            //  t = Output File Type (Enumeration 0 (searchable text) , 1(searchable graphic), 11 (searchable PDF))
            //  i = SourceFile (by key) (full file path from database)
            //  o = DestinationFile (by key) (full file path)
            //  s = ShowApp (0,1,True,False)
            //  b = StartPage (0 for first page as according to EDC start page is 0 that means first page in our case.)
            //  e = EndPage (-1 for all)
            //  c = Country
            //  All items are required and separed by a space.

            //Lets use RegEx to get our arguments out.
            Regex r = new Regex(@"(?<args>(?<=\-)[tiosbec]{1}\s+[\\/:A-Z,a-z,0-9\._ ]+\b)");
            // The regex above needs a '-' before the letter, and its value class includes spaces
            // but not '-'. In "-t 11 -i C:\in.tif" the first match therefore runs up to the next
            // dash and then backs off to the word boundary, giving "t 11".
            string allArgs = string.Join(" ", args);
            System.Console.WriteLine("allArgs: " + allArgs);
            MatchCollection ms = r.Matches(allArgs);

            //Now we need to get the key paired values.
            WelleTec.Tools.Types.KeyValuePairCollection kpc = new WelleTec.Tools.Types.KeyValuePairCollection();

            string srcFile = string.Empty;
            string dstFile = string.Empty;
            string showApp = string.Empty;
            string sPage = string.Empty;
            string ePage = string.Empty;
            string country = string.Empty;
            string enumOutputType = string.Empty;
            string strArgs = string.Empty;
            // Bit mask of the options seen: t=1, i=2, o=4, s=8, b=16, e=32, c=64, so one each of
            // all seven sums to 127.
            int iCounter = 0;

            for (int i = 0; i < ms.Count; i++)
            {
                Match m = ms[i];
                // Starts at 1 to skip group 0, the whole match, which leaves only the named args
                // group.
                for (int j = 1; j < m.Groups.Count; j++)
                {
                    Group g = m.Groups[j];
                    if (g.Success)
                    {
                        // The first character is the option letter; the value is taken from index
                        // 2, after the letter and one whitespace character, so "o C:\out.pdf"
                        // yields "C:\out.pdf".
                        string g_i = g.Value.Substring(0, 1);
                        string g_j = g.Value.Substring(2, g.Value.Length - 2);
                        switch (g_i)
                        {
                            case "t":
                                // Only 0, 1 and 11 are accepted; continue moves on to the next
                                // group without setting bit 1, so an unknown type later fails the
                                // 127 check.
                                if (g_j != "0" && g_j != "1" && g_j != "11")
                                    continue;
                                iCounter++;
                                // Entries are built as Key=Value pairs separated by ';', the same
                                // separators later handed to SetKeyValuePairString.
                                if (strArgs.Length > 0)
                                    strArgs += ";";
                                strArgs += "OutputType=" + g_j;
                                enumOutputType = g_j;
                                break;

                            case "i":
                                iCounter += 2;
                                if (strArgs.Length > 0)
                                    strArgs += ";";
                                strArgs += "SrcFile=" + g_j;
                                srcFile = g_j;
                                break;

                            case "o":
                                iCounter += 4;
                                if (strArgs.Length > 0)
                                    strArgs += ";";
                                strArgs += "DstFile=" + g_j;
                                dstFile = g_j;
                                break;

                            case "s":
                                // The comparison is case-sensitive: "true", "t" and "1" give True,
                                // while "True", "0" or anything else give False; the raw text is
                                // still kept in showApp for the trace line.
                                if (g_j == "true" || g_j == "t" || g_j == "1")
                                {
                                    if (strArgs.Length > 0)
                                        strArgs += ";";
                                    strArgs += "ShowApp=" + Boolean.TrueString;
                                }
                                else
                                {
                                    if (strArgs.Length > 0)
                                        strArgs += ";";
                                    strArgs += "ShowApp=" + Boolean.FalseString;
                                }
                                iCounter += 8;
                                showApp = g_j;
                                break;

                            case "b":
                                iCounter += 16;
                                if (strArgs.Length > 0)
                                    strArgs += ";";
                                strArgs += "StartPage=" + g_j;
                                sPage = g_j;
                                break;

                            case "e":
                                iCounter += 32;
                                if (strArgs.Length > 0)
                                    strArgs += ";";
                                strArgs += "EndPage=" + g_j;
                                ePage = g_j;
                                break;

                            case "c":
                                iCounter += 64;
                                if (strArgs.Length > 0)
                                    strArgs += ";";
                                strArgs += "Country=" + g_j;
                                country = g_j;
                                break;
                        }
                    }
                }
            }

            // With each option given at most once, a missing one leaves its bit unset and the
            // total below 127, so no conversion is attempted and 0 is returned.
            if (iCounter != 127)
                return 0;
            else
            {
                //Now we have our values, lets fire off the access to OCE
                string msg = "";
                kpc.SetKeyValuePairString(strArgs, ";", "=");
                // On failure the reason arrives in msg from the converter callback and is written
                // to both the console and the trace.
                if (!doOCEConversion(srcFile, dstFile, sPage, ePage, enumOutputType, showApp, country, out msg))
                {
                    System.Console.WriteLine("Failed to convert the input file " + srcFile + ". Reason: " + msg);
                    trace.Info("Failed to convert the input file" + srcFile + ". Reason: " + msg);
                    return 0;
                }
                else
                {
                    System.Console.WriteLine("SUCCESS!!");
                    return 1;
                }
            }

        }

        /// <summary>
        /// Returns the converter's own success flag; the out message is set on both paths from the
        /// callback field.
        /// </summary>
        static bool doOCEConversion(string strSrcFile, string strDstFile, string strStartPage, string strEndPage,
                                        string strDestFileType, string strShowApp, string strCountry, out string strErrMessage)
        {
            trace.Info("Using RecoStar API to OCR the file");

            // Measure its performance
            Profile.ResultsCollection results = new Profile.ResultsCollection();
            Profile profile = new Profile("RecoStarModule", results);
            bool bSuccess = false;

            //Var Conversion
            int nFileType = Convert.ToInt32(strDestFileType);
            // Convert.ToInt16 throws for text that is not a number or lies outside -32768..32767,
            // which the regex does not rule out; nothing here catches it, so the exception leaves
            // ParseCommandLine.
            Int16 nStartPage = Convert.ToInt16(strStartPage);
            Int16 nEndPage = Convert.ToInt16(strEndPage);
            // Only the label for the inner Profile depends on the output type, chosen by comparing
            // with the converter's searchable-PDF file type.
            string profDocConvMessage = ((nFileType == (int)OCEBaseClass.EFileTypes.USER_ROUTEFMT_PDFSRCH) ? "Searchable PDF Document" : "OCR Document");

            // The inner Profile covers just construction and conversion, and records into the same
            // results collection as the outer one started above.
            using (new Profile(profDocConvMessage, results))
            {
                 //Start the OCE Module
                 trace.Info(string.Format("Src={0} Dst={1} StartPage={2} EndPage={3} OutputType={4} Show={5}", 
                                        strSrcFile, strDstFile, strStartPage, strEndPage, nFileType, strShowApp)); 

                 // The input type is passed as UNKNOWN, and the callback delegate wraps
                 // ResultStringCallback, which is how m_OCE_ErrorString gets set.
                 OCEBaseClass.OCEBase oce = new OCEBaseClass.OCEBase(strSrcFile, strDstFile, nStartPage, nEndPage, 
                                                                     OCEBaseClass.eSupportedInputTypes.UNKNOWN, nFileType, strCountry,
                                                                               new OCEBaseClass.ResultCallback(ResultStringCallback), "RSM");
                 bSuccess = oce.RecoStarConvert();
            
            }

            // Read only after RecoStarConvert has returned, so any callback made during the
            // conversion is already stored.
            strErrMessage = m_OCE_ErrorString;

            // Stop it
            profile.Suspend();
            // Both figures describe the same span; 90 seconds is logged as
            // "1.5Minutes(90.0Seconds)".
            double dDurationInMinutes = profile.Duration.TotalMinutes;
            double dDurationInSeconds = profile.Duration.TotalSeconds;

            // Trace it
            trace.Info(string.Format("*TIME* Document took {0:N1}Minutes({1:N1}Seconds) to be processed", dDurationInMinutes, dDurationInSeconds));

            return bSuccess;
        }  

        #region IGlobalAppStart Members

        /// <summary>
        /// Explicit implementation, so this Main is reachable only through an IGlobalAppStart
        /// reference, such as one created by a host that searches for the interface; it returns
        /// ParseCommandLine's 1 or 0.
        /// </summary>
        int IGlobalAppStart.Main(string[] args)
        {
            // We simply delegate to the Main method.
            return ParseCommandLine(args);
        }
        #endregion

    }
}
