/*
 * Turns the API client's folder hierarchy into a tree of view items. Each constructor copies the
 * folder name and recurses into the subfolders, so the whole tree is built up front. A root item
 * may instead take a caller-given name and child list and holds no folder of its own.
 */
using System.Collections.Generic;
using System.Collections;
using WelleTec.Api.Client;

namespace OutlookAddInControls.Models
{
    public class FolderTreeItemModel
    {
        readonly Folder folder;

        public FolderTreeItemModel(string name, IEnumerable children)
        {
            folder = null;
            FolderName = name;
            Children = new List<FolderTreeItemModel>();

            // Each element of the untyped sequence is cast to Folder, so an element of any other
            // type throws here.
            foreach (Folder f in children)
            {
                Children.Add(new FolderTreeItemModel(f));
            }
        }

        public FolderTreeItemModel(Folder folder)
        {
            this.folder = folder;
            FolderName = folder.FolderName;

            Children = new List<FolderTreeItemModel>();
            foreach (Folder f in folder.Folders)
            {
                Children.Add(new FolderTreeItemModel(f));
            }
        }
        
        public string FolderName { get; private set; }
        
        public List<FolderTreeItemModel> Children { get; set; }

        public Folders.ID Id
        {
            get
            {
                // An item built without a folder reports the Inbox ID; this includes a root made
                // by the first constructor.
                return this.folder != null ? this.folder.ID : WelleTec.Api.Client.Folders.ID.Inbox;
            }
        }
    }
}
