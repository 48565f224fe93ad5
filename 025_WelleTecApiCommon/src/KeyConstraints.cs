///////////////////////////////////////////////////////////////////////////
//
//	KeyConstraints.cs
//
//	Description:
//		These enums define available SQL keyconstraints provided by the 
//			SpoolLibrary.dll; namespaced the same.
//
///////////////////////////////////////////////////////////////////////////


namespace WelleTec.Api.Common
{
    /// <summary>
    /// Table specific constrain list
    /// </summary>
    public class KeyConstraints
    {
        public enum Folders
        {
            /// <summary>
            /// Unique index over folder name, parent and owner, so sibling folders of one owner
            /// cannot share a name.
            /// </summary>
            IX_UserFolders_FolderName_ParentID_Owner=0
        }

        public enum Views
        {
            /// <summary>
            /// Unique index over view name and owner, so one owner cannot have two views of the
            /// same name.
            /// </summary>
            IX_UserViews_ViewName_Owner = 0
        }

    }
}
