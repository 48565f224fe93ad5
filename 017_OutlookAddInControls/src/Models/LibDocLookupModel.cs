/*
 * Backs a two-list picker for library documents. The constructor loads the available documents
 * from the server into one table, then moves into a second table each row whose ObjectID appears
 * in the caller's semicolon list. The add and remove commands move a row between the tables by
 * copying its values and deleting the original. The move up and down commands reorder the chosen
 * table by rebuilding it. After every change, VmLibDocList is rebuilt from the chosen rows'
 * ObjectIDs in display order.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

using WelleTec.Api.Client;
using WelleTec.Api.Common;

using Fax.XamlTools;
using Fax.Localization;

using Outlook2010Tools;

namespace OutlookAddInControls.Models
{
    public class LibraryDoc
    {
        public string LibDocId { get; set; }
        public string LibDocDescription { get; set; }
        public string LibDocNumPages { get; set; }
    }

    public class LibDocLookupModel : ModelBase
    {
        readonly WelleTecServerConnection RfServer;
        private LibraryDocuments libDocuments;
        private LibraryDocuments selectedDocuments;
        LibraryDoc localDoc;

        public LibDocLookupModel(WelleTecServerConnection rfServer, string InProcessLibDocList)
        {
            this.RfServer = rfServer;
            this.Title = (string)new LocalizedString(this.GetType(), "LibDocsTitle", "Select Library Document");

            localDoc = new LibraryDoc();

            RFApi32.GFLAG getLibraryDocumentsFlags = RFApi32.GFLAG.GF_DOCLIB_AVAILABLE | RFApi32.GFLAG.GF_DOCLIB_DISPLAYOPTION;
            RFApi32.GFLAG sortLibraryDocumentsFlags =
                RFApi32.GFLAG.GF_SORTDESCENDING |
                RFApi32.GFLAG.GF_DOCLIB_DEFAULT;

            libDocuments = this.RfServer.Server.LoadLibraryDocuments(string.Empty, string.Empty, getLibraryDocumentsFlags,
                sortLibraryDocumentsFlags, "ObjectID", 0, 0, 0);

            DoPropertyChanged("LibraryDocs");

            selectedDocuments = this.RfServer.Server.GetEmptyLibraryDocumentsCollection();
            // Example: "a; b;;c" splits into "a", " b" and "c" because empty entries are dropped.
            // Each is trimmed before matching, so the IDs a, b and c are looked up.
            string[] ChosenObjectIDs = InProcessLibDocList.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var i in ChosenObjectIDs)
            {
                string FindGUID = i.Trim();

                // Each ID is compared with every available row's ObjectID. A match moves that row
                // out of LibraryDocs, so the chosen table fills in the order the IDs are listed.
                for (int idx = 0; idx < libDocuments.Rows.Count; idx++)
                {
                    if ((string)libDocuments.Rows[idx]["ObjectID"] == FindGUID)
                    {
                        addToSelectedList(idx);
                    }
                }
            }

            DoPropertyChanged("SelectedDocs");

            // The command parameter is ignored. Each command acts on the current selected index of
            // its grid, and its can-execute check reads the same index.
            AddCommand = new Command(parameter => AddToSelectedList(), parameter => CanExecuteAvailableGrid());
            DelCommand = new Command(parameter => AddToAvailableList(), parameter => CanExecuteSelectedGrid());
            MoveUpCommand = new Command(parameter => MoveSelectedUp(), parameter => CanExecuteMoveUp());
            MoveDownCommand = new Command(parameter => MoveSelectedDown(), parameter => CanExecuteMoveDown());

            // These flags make the first can-execute query of the remove, up and down commands
            // return true; every later query checks the real selection.
            this.isFirstDelButton = true;
            this.isFirstUpButton = true;
            this.isFirstDownButton = true;

            // These are set through the fields, so no change notification is raised. The value -1
            // means no row is chosen in the selected grid.
            this.availableDocsSelectedIndex = 0;
            this.selectedDocsSelectedIndex = -1;
        }

        /// <summary>
        /// Moves available row targetIndex into SelectedDocs. With AcceptChanges true, LoadDataRow
        /// adds the values as an unchanged new row, or updates a row with the same primary key if
        /// the table defines one. The source row is removed only after the copy.
        /// </summary>
        private void addToSelectedList(int targetIndex)
        {
            this.SelectedDocs.BeginLoadData();
            this.SelectedDocs.LoadDataRow(this.LibraryDocs.Rows[targetIndex].ItemArray, true);
            this.SelectedDocs.EndLoadData();
            this.DoPropertyChanged("SelectedDocs");
            this.LibraryDocs.Rows.Remove(this.LibraryDocs.Rows[targetIndex]);

            this.UpdateLibDocList();
        }

        public DataTable LibraryDocs
        {
            get { return this.libDocuments.Table; }
            set { this.libDocuments.Table = value; this.DoPropertyChanged("LibraryDocs"); }
        }

        public DataTable SelectedDocs
        {
            get { return this.selectedDocuments.Table; }
            set { this.selectedDocuments.Table = value; this.DoPropertyChanged("SelectedDocs"); }
        }

        int availableDocsSelectedIndex;
        public int AvailableDocsSelectedIndex
        {
            get { return availableDocsSelectedIndex; }
            set { availableDocsSelectedIndex = value; this.DoPropertyChanged("AvailableDocsSelectedIndex"); }
        }

        int selectedDocsSelectedIndex;
        public int SelectedDocsSelectedIndex
        {
            get { return selectedDocsSelectedIndex; }
            set { selectedDocsSelectedIndex = value; this.DoPropertyChanged("SelectedDocsSelectedIndex"); }
        }

        string vmLibDocList;
        public string VmLibDocList
        {
            get { return vmLibDocList; }
            set { vmLibDocList = value; }
        }

        public Command AddCommand { get; private set; }
        public Command DelCommand { get; private set; }
        public Command MoveUpCommand { get; private set; }
        public Command MoveDownCommand { get; private set; }

        bool isFirstDelButton;
        bool isFirstUpButton;
        bool isFirstDownButton;

        public bool CanExecuteAvailableGrid()
        {
            // True only when the index lies in 0 to Rows.Count - 1; for example, with 3 rows,
            // indices 0, 1 and 2 pass and 3 fails.
            return (LibraryDocs != null && AvailableDocsSelectedIndex >= 0 && !(LibraryDocs.Rows.Count - 1 < AvailableDocsSelectedIndex));
        }

        public bool CanExecuteSelectedGrid()
        {
            if (isFirstDelButton)
            {
                isFirstDelButton = false;
                return true;
            }
            else
                return (SelectedDocs != null && SelectedDocsSelectedIndex >= 0 && !(SelectedDocs.Rows.Count - 1 < SelectedDocsSelectedIndex));
        }

        public bool CanExecuteMoveUp()
        {
            if (isFirstUpButton)
            {
                isFirstUpButton = false;
                return true;
            }

            else
                return (SelectedDocs != null && SelectedDocsSelectedIndex >= 0
                    && (SelectedDocs.Rows.Count - 1 >= SelectedDocsSelectedIndex) && SelectedDocsSelectedIndex > 0);
        }

        public bool CanExecuteMoveDown()
        {
            if (isFirstDownButton)
            {
                isFirstDownButton = false;
                return true;
            }

            else
                return (SelectedDocs != null && SelectedDocsSelectedIndex >= 0
                    && (SelectedDocs.Rows.Count - 1 >= SelectedDocsSelectedIndex) && SelectedDocsSelectedIndex < SelectedDocs.Rows.Count - 1);
        }

        /// <summary>
        /// Does the same move as addToSelectedList, but for the row at AvailableDocsSelectedIndex.
        /// It relies on CanExecuteAvailableGrid to have kept the index in range.
        /// </summary>
        public void AddToSelectedList()
        {
            this.SelectedDocs.BeginLoadData();
            this.SelectedDocs.LoadDataRow(this.LibraryDocs.Rows[AvailableDocsSelectedIndex].ItemArray, true);
            this.SelectedDocs.EndLoadData();
            this.DoPropertyChanged("SelectedDocs");
            this.LibraryDocs.Rows.Remove(this.LibraryDocs.Rows[AvailableDocsSelectedIndex]);

            this.UpdateLibDocList();
        }

        public void AddToAvailableList()
        {
            if (SelectedDocsSelectedIndex < 0)
                return;

            this.LibraryDocs.BeginLoadData();
            // Only as many values as LibraryDocs has columns are copied. Any extra trailing
            // columns in the chosen table are dropped, so the array fits the target table.
            this.LibraryDocs.LoadDataRow(this.SelectedDocs.Rows[SelectedDocsSelectedIndex].ItemArray.Take(LibraryDocs.Columns.Count).ToArray(), true);
            this.LibraryDocs.EndLoadData();
            this.DoPropertyChanged("LibraryDocs");
            this.SelectedDocs.Rows.Remove(this.SelectedDocs.Rows[SelectedDocsSelectedIndex]);

            this.UpdateLibDocList();
        }

        public void MoveSelectedUp()
        {
            // The table is copied, cleared and reloaded with the chosen row and the one above it
            // swapped. Example: rows A, B, C, D with index 2 give preIndex 1; A loads, then C and
            // B, then D. The result is A, C, B, D, and the selection follows C to index 1.
            if (SelectedDocsSelectedIndex > 0)
            {
                DataTable saveTable = new DataTable();
                saveTable = SelectedDocs.Copy();
                int preIndex = SelectedDocsSelectedIndex - 1;

                SelectedDocs.Clear();
                SelectedDocs.BeginLoadData();

                for (int idx = 0; idx < preIndex; idx++)
                {
                    SelectedDocs.LoadDataRow(saveTable.Rows[idx].ItemArray, true);
                }

                SelectedDocs.LoadDataRow(saveTable.Rows[preIndex + 1].ItemArray, true);
                SelectedDocs.LoadDataRow(saveTable.Rows[preIndex].ItemArray, true);

                for (int idx = preIndex + 2; idx < saveTable.Rows.Count; idx++)
                {
                    SelectedDocs.LoadDataRow(saveTable.Rows[idx].ItemArray, true);
                }
                SelectedDocs.EndLoadData();

                SelectedDocsSelectedIndex = preIndex;

                this.DoPropertyChanged("SelectedDocs");

                UpdateLibDocList();
            }
        }

        public void MoveSelectedDown()
        {
            if (SelectedDocsSelectedIndex >= 0 && SelectedDocsSelectedIndex < SelectedDocs.Rows.Count - 1)
            {
                DataTable saveTable = new DataTable();
                saveTable = SelectedDocs.Copy();
                // Example: rows A, B, C, D with index 1 give preIndex 2; A loads, then C and B,
                // then D. The result is A, C, B, D, and the selection follows B to index 2.
                int preIndex = SelectedDocsSelectedIndex + 1;

                SelectedDocs.Clear();
                SelectedDocs.BeginLoadData();

                for (int idx = 0; idx < preIndex - 1; idx++)
                {
                    SelectedDocs.LoadDataRow(saveTable.Rows[idx].ItemArray, true);
                }

                SelectedDocs.LoadDataRow(saveTable.Rows[preIndex].ItemArray, true);
                SelectedDocs.LoadDataRow(saveTable.Rows[preIndex - 1].ItemArray, true);

                for (int idx = preIndex + 1; idx < saveTable.Rows.Count; idx++)
                {
                    SelectedDocs.LoadDataRow(saveTable.Rows[idx].ItemArray, true);
                }
                SelectedDocs.EndLoadData();

                SelectedDocsSelectedIndex = preIndex;

                this.DoPropertyChanged("SelectedDocs");

                UpdateLibDocList();
            }
        }

        private void UpdateLibDocList()
        {
            // Rebuilt from scratch each time as the ObjectIDs joined by ";" in row order; for
            // example, rows a, b, c give "a;b;c", and an empty table gives "". The field is
            // written directly, so no change notification is raised.
            this.vmLibDocList = "";
            for (int idx = 0; idx < SelectedDocs.Rows.Count; idx++)
            {
                if (this.vmLibDocList.Length > 0)
                    this.vmLibDocList += ";";

                this.vmLibDocList += SelectedDocs.Rows[idx]["ObjectID"];
            }
        }
    }
}
