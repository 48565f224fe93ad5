/*
 * Holds the file side of a fax: body, input and BFT file names and sizes, the page count, paper
 * and print settings, and the Documents that refer to it. The two constructors give either an
 * empty Documents set or filled scalar defaults.
 */
using System;
using System.Collections.Generic;

namespace GrapplerService
{
    public class DocFile
    {
        /// <summary>
        /// Only Documents is initialized here. Every other member keeps its CLR default, so
        /// nullable numbers and strings start as null.
        /// </summary>
        public DocFile()
        {
            this.Documents = new HashSet<Document>();
        }

        public int handle { get; set; }
        public System.Nullable<long> Flags { get; set; }
        public System.Nullable<int> Links { get; set; }
        public System.Nullable<int> JobID { get; set; }
        public System.Nullable<int> DocType { get; set; }
        public string BodyFilename { get; set; }
        public string InputFilename { get; set; }
        public System.Nullable<int> NumPages { get; set; }
        public System.Nullable<short> PaperNum { get; set; }
        public System.Nullable<short> PrintJobType { get; set; }
        public System.Nullable<short> FineMode { get; set; }
        public string BFTFile { get; set; }
        public System.Nullable<long> BFTBytes { get; set; }
        public string OrigBFTName { get; set; }
        public System.Nullable<long> ImageBytes { get; set; }
        public string reserved { get; set; }
        public System.Nullable<System.Guid> ObjectGuid { get; set; }
    
        /// <summary>
        /// Sets every nullable number to 0 and every string to "", so ObjectGuid is the only scalar
        /// left null. Documents is not assigned and stays null, and handle keeps 0.
        /// </summary>
        public DocFile(bool makeCDataReady)
        {
            this.Flags = 0;
            this.Links = 0;
            this.JobID = 0;
            this.DocType = 0;
            this.BodyFilename = "";
            this.InputFilename = "";
            this.NumPages = 0;
            this.PaperNum = 0;
            this.PrintJobType = 0;
            this.FineMode = 0;
            this.BFTFile = "";
            this.BFTBytes = 0;
            this.OrigBFTName = "";
            this.ImageBytes = 0;
            this.reserved = "";
            this.ObjectGuid = null;
        }
    
        public virtual ICollection<Document> Documents { get; set; }
    }
}
