// Stand-in for the RecoStar OCR engine's .NET SDK (namespaces RecoStar and RecoStar.Result.Parser): the batch
// operator and result parsers, only the members OCEBaseClass calls. The engine is not installed here, so the
// batch operator's checks and work refuse with the engine's error set, and no result file is ever written.
using System;
using System.Collections.Generic;
using RecoStar.Parameter;
using RecoStar.Result.Parser;
using RecoStar.Runtime;

namespace RecoStar
{
    public class SavePdfOperator
    {
        public enum EImageSelection { Raw }
        public enum EPDFVersion { v1_5 }
        public EImageSelection ImageSelection { get; set; }
        public EPDFVersion PDFVersion { get; set; }
    }

    public class SaveBdOperator
    {
        public string FileName { get; set; }
    }

    public class BatchOperator : IDisposable
    {
        public enum EProcessCount { Single }
        public string ProjectFileName { get; set; }
        public string OutputFileName { get; set; }
        public EProcessCount ProcessCount { get; set; }

        public SavePdfOperator InsertSavePdfOperator() { return new SavePdfOperator(); }
        public void InsertSaveTextOperator() { }
        public SaveBdOperator InsertSaveBdOperator() { return new SaveBdOperator(); }

        public bool CheckRequirements() { return DefaultMessageHandler.Refuse(); }
        public bool Init() { return DefaultMessageHandler.Refuse(); }
        public bool Work(PFileList fileList, bool async) { return DefaultMessageHandler.Refuse(); }
        public void Term() { }
        public void Dispose() { }
    }
}

namespace RecoStar.Result.Parser
{
    public class BarCodeParser
    {
        public string Text { get; set; }
        public string Type { get; set; }
    }

    public class ReadAreaParser
    {
        public string Name { get; set; }
        public string Info { get; set; }
        public List<BarCodeParser> BarCodes { get; } = new List<BarCodeParser>();
    }

    public class DocumentParser
    {
        public List<ReadAreaParser> ReadAreas { get; } = new List<ReadAreaParser>();
        public bool SaveResultImageToFile(string fileName) { return DefaultMessageHandler.Refuse(); }
    }

    public class Batch : IDisposable
    {
        public static Batch LoadFromFile(string fileName) { throw new NotSupportedException("The RecoStar OCR engine is not installed on this machine."); }
        public int Count { get { return 0; } }
        public DocumentParser get_Document(int index) { throw new ArgumentOutOfRangeException("index"); }
        public void Dispose() { }
    }
}
