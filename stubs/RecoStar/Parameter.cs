// Stand-in for the RecoStar OCR engine's .NET SDK (namespaces RecoStar.Parameter and RecoStar.Parameter.Imaging):
// project, parameter and file-list types, only the members OCEBaseClass calls. The file list is a plain list;
// the engine itself is not installed here, so loading a project refuses (returns null with the engine's error set).
using System;
using System.Collections.Generic;
using RecoStar.Runtime;

namespace RecoStar.Parameter
{
    public class PParameter : IDisposable
    {
        public PParameter get_Member(string name) { DefaultMessageHandler.Refuse(); return null; }

        public void Dispose() { }
    }

    public class PString : PParameter
    {
        public string StringValue { get; set; }
    }

    public class PProject : PParameter
    {
        public static PProject LoadFromFile(string fileName) { DefaultMessageHandler.Refuse(); return null; }

        public PParameter Operator { get { return get_Member("Operator"); } }

        public bool CheckRequirements() { return DefaultMessageHandler.Refuse(); }

        public void SaveToFile(string fileName) { }

        public void Term() { }
    }

    public class PFileListItem
    {
        public string FileName { get; set; }
    }

    public class PFileListItems
    {
        internal readonly List<PFileListItem> List = new List<PFileListItem>();

        public int Count { get { return List.Count; } }

        public PFileListItem get_PFileListItem(int index) { return List[index]; }
    }

    public class PFileList
    {
        public string RootDirectory { get; set; }

        public PFileListItems Items { get; } = new PFileListItems();

        /// <summary>Adds "path:page"; the item keeps the file's name.</summary>
        public bool AddFile(string file)
        {
            Items.List.Add(new PFileListItem { FileName = System.IO.Path.GetFileName(file) });
            return true;
        }
    }
}

namespace RecoStar.Parameter.Imaging
{
    public class LoadImageOperator : PParameter
    {
        public bool UnifyResolution { get; set; }
    }
}
