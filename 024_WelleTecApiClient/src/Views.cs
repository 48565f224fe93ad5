using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Collections;
using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;

namespace WelleTec.Api.Client
{
    /// <summary>
    /// Represents information about a single view
    /// </summary>
	[Serializable]
    public class View : ApiBaseRow
    {
        /// <summary>
        /// Joins and splits the stored status and filter lists. An entry that contains a backtick
        /// reads back as two entries.
        /// </summary>
        const char c_delimiter = '`';

		internal View(Server ServerConnection, object Parent) : base(ServerConnection, Parent)
		{
			// New views start with no time bounds, so Filter.StartTime and EndTime come back null
			// until set.
			m_row[Column.UserViews.StartTime.ToString()] = System.DBNull.Value;
			m_row[Column.UserViews.EndTime.ToString()] = System.DBNull.Value;
		}

        /// <summary>
        /// Creates a view object.
        /// </summary>
        /// <remarks>
        /// To create a new view, first instantiate the <see cref="Views"/> class, 
        /// then call the <see cref="Views.New()"/> function.
        /// </remarks>
        public View(Server ServerConnection, object Parent, System.Data.DataRow ViewRow) : base(ServerConnection, Parent, ViewRow)
        {
        }

        /// <summary>
        /// Gets the <see cref="Views"/> object that this <see cref="View"/> object 
        ///  is a member of.
        /// </summary>
        public Views Views
        {
            // Builds a new collection and queries the server again on every access, using the
            // current Owner value.
            get { return new Views(m_server, this, Owner);  }
        }

        /// <summary>
        /// Gets or sets the view ID.
        /// </summary>
        public ulong ID
        {
            get { return get_ulongProp(Column.UserViews.ID); }
            set { set_Prop(Column.UserViews.ID, value); }
        }

        /// <summary>
        /// Gets or sets the view name.
        /// </summary>
        public String ViewName
        {
            get { return get_strProp(Column.UserViews.ViewName); }
            set { set_Prop(Column.UserViews.ViewName, value); }
        }

        /// <summary>
        /// Gets or sets the description of the view.
        /// </summary>
        public String Comment
        {
            get { return get_strProp(Column.UserViews.Comment); }
            set { set_Prop(Column.UserViews.Comment, value); }
        }

        /// <summary>
        /// Gets or sets the view's owner.
        /// </summary>
        public Int32 Owner
        {
            get { return get_intProp(Column.UserViews.Owner); }
            set { set_Prop(Column.UserViews.Owner, value); }
        }

        /// <summary>
        /// Gets or sets the view filter.
        /// </summary>
        public Documents.Filter Filter
        {
            get
            {
                Documents.Filter filter = new Documents.Filter();
                filter.AndFlags = (FAXFLAG)get_Flags(Column.UserViews.AndFlags);
                filter.AndNotFlags = (FAXFLAG)get_Flags(Column.UserViews.AndNotFlags);
                filter.OrFlags = (FAXFLAG)get_Flags(Column.UserViews.OrFlags);
                filter.OrNotFlags = (FAXFLAG)get_Flags(Column.UserViews.OrNotFlags);
                filter.AndFlags2 = (FAXFLAG2)get_Flags(Column.UserViews.AndFlags2);
                filter.AndNotFlags2 = (FAXFLAG2)get_Flags(Column.UserViews.AndNotFlags2);
                filter.OrFlags2 = (FAXFLAG2)get_Flags(Column.UserViews.OrFlags2);
                filter.OrNotFlags2 = (FAXFLAG2)get_Flags(Column.UserViews.OrNotFlags2);

                filter.StartTime = get_nullableDatetimeProp(Column.UserViews.StartTime);
                filter.EndTime = get_nullableDatetimeProp(Column.UserViews.EndTime);

				filter.aStatuses = StatusStringToArray(get_strProp(Column.UserViews.StatusList));
				filter.aNotStatuses = StatusStringToArray(get_strProp(Column.UserViews.StatusNotList));

                filter.DocTypes = (Documents.Filter.DocumentTypes)get_Flags(Column.UserViews.DocTypes);
                filter.astrUserIDs = StringToFilterList(get_strProp(Column.UserViews.UserIDList));
                filter.astrGroupIDs = StringToFilterList(get_strProp(Column.UserViews.GroupIDList));
                filter.astrGeneral = StringToFilterList(get_strProp(Column.UserViews.GeneralList));
                filter.AniData = get_strProp(Column.UserViews.AniMatch);

                // Always AllPlusTrash. The setter does not store the folder, so any folder set on
                // the filter is lost on read-back.
                filter.folder = Folders.ID.AllPlusTrash;

                return filter;
            }
            set
            {
                Documents.Filter filter = value;
                set_Prop(Column.UserViews.AndFlags, filter.AndFlags);
                set_Prop(Column.UserViews.AndNotFlags, filter.AndNotFlags);
                set_Prop(Column.UserViews.OrFlags, filter.OrFlags);
                set_Prop(Column.UserViews.OrNotFlags, filter.OrNotFlags);
                set_Prop(Column.UserViews.AndFlags2, filter.AndFlags2);
                set_Prop(Column.UserViews.AndNotFlags2, filter.AndNotFlags2);
                set_Prop(Column.UserViews.OrFlags2, filter.OrFlags2);
                set_Prop(Column.UserViews.OrNotFlags2, filter.OrNotFlags2);
                set_Prop(Column.UserViews.StartTime, filter.StartTime);
                set_Prop(Column.UserViews.EndTime, filter.EndTime);

				set_Prop(Column.UserViews.StatusList, StatusArrayToString(filter.aStatuses));
				set_Prop(Column.UserViews.StatusNotList, StatusArrayToString(filter.aNotStatuses));

				set_Prop(Column.UserViews.DocTypes, filter.DocTypes);
				set_Prop(Column.UserViews.UserIDList, FilterListToString(filter.astrUserIDs));
				set_Prop(Column.UserViews.GroupIDList, FilterListToString(filter.astrGroupIDs));
				set_Prop(Column.UserViews.GeneralList, FilterListToString(filter.astrGeneral));
				set_Prop(Column.UserViews.AniMatch, filter.AniData);
			}
        }

        /// <summary>
        /// Deletes this <see cref="WelleTec.Api.Client.View"/> object from the WelleTec server.
        /// </summary>
        /// <returns> True if the <see cref="WelleTec.Api.Client.View"/> object was
        /// deleted; false, otherwise.
        /// </returns>
        public bool Delete()
        {
            DemandDelete();
            return m_server.RemoteServer.DeleteView(m_server.ConnectionInfo.CallerInfo, Owner, ID);
        }

        /// <summary>
        /// Demands that the current user has edit permission for this view.
        /// </summary>
        public void DemandEdit()
        {
            // Views are governed by folder permissions: editing needs the rename-folders right.
            m_server.DemandWritePermission(DLGPERM_W.DLGP_RENAMEFOLDERS);
        }

        /// <summary>
        /// Demands that the current user has delete permission for this view.
        /// </summary>
        public void DemandDelete()
        {
            m_server.DemandDeletePermission(DLGPERM_D.DLGP_DELETEFOLDERS);
        }

        /// <summary>
        /// Converts a backtick-joined list of the codes 0 to 20 into statuses, e.g. "2`12" gives
        /// [SUBMITTED, SENT]. An empty string gives null, not an empty array. The input may hold at
        /// most 21 tokens, because status is indexed by token position.
        /// </summary>
        private static FAXSTAT[] StatusStringToArray(string statusString)
        {
            string[] flags = statusString.Split(c_delimiter);
            FAXSTAT[] status = new FAXSTAT[21];

            int i = 0;
            for (int j = 0; j < flags.Length; j++)
            {
                switch (flags[j])
                {
                    case "0": status[j] = FAXSTAT.NONE; i++; break;
                    case "1": status[j] = FAXSTAT.AVAILABLE; i++; break;
                    case "2": status[j] = FAXSTAT.SUBMITTED; i++; break; 
                    case "3": status[j] = FAXSTAT.CALLING; i++; break; 
                    case "4": status[j] = FAXSTAT.CONNECTED; i++; break; 
                    case "5": status[j] = FAXSTAT.SUCCESSBUTBUSY; i++; break; 
                    case "6": status[j] = FAXSTAT.CONVERTING; i++; break; 
                    case "7": status[j] = FAXSTAT.CONVERTED; i++; break; 
                    case "8": status[j] = FAXSTAT.CONVERTERROR; i++; break; 
                    case "9": status[j] = FAXSTAT.SUSPENDRETRY; i++; break; 
                    case "10": status[j] = FAXSTAT.SUSPEND; i++; break; 
                    case "11": status[j] = FAXSTAT.SENDING; i++; break; 
                    case "12": status[j] = FAXSTAT.SENT; i++; break; 
                    case "13": status[j] = FAXSTAT.SENDERROR; i++; break;
                    case "14": status[j] = FAXSTAT.WAITINGFORRECEIVE; i++; break;
                    case "15": status[j] = FAXSTAT.RECEIVING; i++; break;
                    case "16": status[j] = FAXSTAT.RECEIVEERROR; i++; break;
                    case "17": status[j] = FAXSTAT.PROCESSINGERROR; i++; break; 
                    case "18": status[j] = FAXSTAT.RETVERSIONERROR; i++; break; 
                    case "19": status[j] = FAXSTAT.RECEIVED; i++; break;
                    case "20": status[j] = FAXSTAT.FAX_NEW; i++; break;        
                }
            }
            FAXSTAT[] pStatus = null;
            if (i > 0)
            {
                pStatus = new FAXSTAT[i];
                Array.Copy(status, pStatus, i);
            }
            return pStatus;
        }

		/// <summary>
		/// A null list is stored as an empty string. A status reads back through
		/// StatusStringToArray only when its numeric value is one of the codes 0 to 20 listed
		/// there.
		/// </summary>
		private static string StatusArrayToString(IEnumerable<FAXSTAT> statusArray)
		{
			StringBuilder statusString = new StringBuilder();
			foreach(FAXSTAT status in statusArray ?? new FAXSTAT[0])
			{
				// The delimiter is added only once the text is non-empty. Leading empty entries
				// therefore leave no trace, the same as in FilterListToString.
				if (statusString.ToString() != string.Empty)
					statusString.Append(c_delimiter);
				statusString.Append(Convert.ToUInt16(status).ToString());
			}
			return statusString.ToString();
		}

        private static string FilterListToString(IEnumerable<string> list)
        {
            StringBuilder filterList = new StringBuilder();
            if (list != null)
            {
                foreach (String filter in list)
                {
                    if (filterList.ToString() != string.Empty)
                        filterList.Append(c_delimiter);
                    filterList.Append(filter);
                }
            }
            return filterList.ToString();
        }

        /// <summary>
        /// An empty string gives null. So does any list whose first entry is empty, e.g. "`a".
        /// </summary>
        private static string[] StringToFilterList(string arg)
        {
            string[] arr = arg.Split(c_delimiter);
            if (string.IsNullOrEmpty(arr[0]))
                arr = null;
            return arr;
        }

    }

    /// <summary>
    /// Represents a collection of the views that belong to a user.
    /// </summary>
    public class Views : ApiBaseTable
    {
        internal Views(Server ServerConnection, object Parent, int OwnerID) : base(ServerConnection, Parent)
        {
            // OwnerID is an int, so it is formatted straight into the function call without
            // quoting. Rows are ordered by view name.
            ExecSelectFunction(SqlTable.User_Views, 
                string.Format("dbo.fnGetUserViews({0})", OwnerID), 
                null, 
                Column.UserViews.ViewName.ToString());
        }
        
        internal Views(Server ServerConnection, object Parent, int OwnerID, ulong ID) : base(ServerConnection, Parent)
        {
            // The function takes the view ID first and the owner second.
            ExecSelectFunction(SqlTable.User_Views,
                string.Format("dbo.fnGetUserViewFromID({0}, {1})", ID, OwnerID), 
                null, 
                Column.UserViews.ViewName.ToString());
        }

        /// <summary>
        /// Creates a view instance that represents a view owned by a particular user.
        /// </summary>
        /// <remarks>
        /// To create a new view, first instantiate this class, then call the <see cref="WelleTec.Api.Client.Views.New()"/>
        /// function.
        /// </remarks>
        /// <param name="ServerConnection">The WelleTec server connection</param>
        /// <param name="OwnerID">The user who owns the view.</param>
        /// <param name="viewName">The name of the view.</param>
        internal Views(Server ServerConnection, object Parent, int OwnerID, string viewName) : base(ServerConnection, Parent)
        {
            ArrayList aFilterParams = new ArrayList();
            aFilterParams.Add(FormatParamEqual(Column.UserViews.Owner, OwnerID));
            aFilterParams.Add(FormatParamEqual(Column.UserViews.ViewName, viewName));
            ExecSelect(SqlTable.User_Views, aFilterParams);
        }

        /// <summary>
        /// Gets a <see cref="View"/> object at a particular index in this list.
        /// </summary>
        public View this[int Index]
        {
            get { return new View(m_server, this, m_data.Rows[Index]); }
        }

        /// <summary>
        /// Creates a new <see cref="View"/> object
		/// </summary>
		/// <param name="viewName">name of new view</param>
        public View New(String viewName)
        {
			// Both the browse and create rights are checked before the view object is built.
			this.DemandCreate();
            return new View(m_server, this) { Owner = Server.OwnerHandle, ID = Server.GetNextViewID(), ViewName = viewName };
        }

		/// <summary>
		/// Creates a new <see cref="View"/> object
		/// </summary>
		/// <remarks>
		/// Must set ID, Owner, and View name before saving.
		/// </remarks>
		public View New()
		{
			this.DemandCreate();
			return new View(m_server, this);
		}

		/// <summary>
		/// Demands permission to create a new view
		/// </summary>
		public void DemandCreate()
		{
			// Creating a view needs both rights: browse all folders for reading and create folders
			// for writing.
			m_server.DemandReadPermission(DLGPERM_R.DLGP_BROWSEALLFOLDERS);
			m_server.DemandWritePermission(DLGPERM_W.DLGP_CREATEFOLDERS);
		}

	}

	/// <summary>
	/// Represents a collection of each users views in singular table format.
	/// </summary>
	public class ViewsFlat : ApiBaseTable
	{
		internal ViewsFlat(Server ServerConnection, object Parent, int OwnerID) : base(ServerConnection, Parent)
		{
			ArrayList aFilterParams = new ArrayList();
			aFilterParams.Add(FormatParamEqual(Column.UserViews.Owner, OwnerID));
			// Ordered by ID ascending. NextViewID depends on this order to spot gaps.
			ExecSelect(SqlTable.User_Views, aFilterParams, "ID", string.Empty);
		}

		/// <summary>
		/// Gets a <see cref="View"/> object at a particular index in this list.
		/// </summary>
		public View this[int Index]
		{
			get { return new View(m_server, this, m_data.Rows[Index]); }
		}

		/// <summary>
		/// Get an unused View ID from the View table.
		/// </summary>
		public ulong NextViewID
		{
			get
			{
				// IDs are expected to be sorted and to start at 1. If the last ID equals the count
				// there are no gaps, so the next ID is count + 1: IDs 1,2,3 give 4, and an empty
				// table gives 1. Otherwise the first ID that does not match its position is
				// returned: IDs 1,2,4 give 3.
				if ((TotalCount == 0) || (TotalCount == (int)this[TotalCount - 1].ID))
					return (ulong)TotalCount + 1;
				for (int x = 1; x <= TotalCount; x++)
				{
					if ((int)this[x-1].ID != x)
						return (ulong)x;
				}
				throw new LorvidexException("Failed to locate the next view ID in the database.");
			}
		}

	}
}
