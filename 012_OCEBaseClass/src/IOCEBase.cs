/*
 * Declares the COM-visible contract for OCR conversion: callers use the setters to supply source,
 * destination, page range, file types, country and calling application, then call RecoStarConvert.
 */
using System;
using System.Runtime.InteropServices;

namespace OCEBaseClass
{
    [Guid("13C69434-5067-42EE-803E-B75482A954E3")]
    // ReSharper disable once InconsistentNaming
    public interface IOCEBase
    {
        /// <summary>
        /// Returns true only when the final OCR step succeeds; exceptions are caught and logged,
        /// not thrown.
        /// </summary>
        bool RecoStarConvert();
        void SetSrcFile(string setValue);
        void SetDstFile(string setValue);
        void SetStartPage(short setValue);
        void SetEndPage(short setValue);
        void SetInputFileType(short setValue);
        void SetDstFileType(short setValue);
        void SetCountry(string setValue);
        void SetCallingApp(string setValue);
    }
}
