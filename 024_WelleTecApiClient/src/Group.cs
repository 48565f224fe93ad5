/*
 * Exposes one row of the groups table as typed properties. The string columns pass straight
 * through the base row's getters and setters. Several read-only booleans each test a single bit of
 * an integer flag column.
 */
using System;
using System.Data;

using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
	public class Group : ApiBaseRow
	{
		internal Group(Server ServerConnection, Object Parent) : base(ServerConnection, Parent)
		{
		}

		internal Group(Server ServerConnection, Object Parent, DataRow GroupRow) : base(ServerConnection, Parent, GroupRow)
		{
		}

		public string GroupFCS 
		{
			get 
			{
				return get_strProp(WelleTec.Api.Common.Column.Groups.GroupFCS);
			}
			set 
			{ 
				set_Prop(WelleTec.Api.Common.Column.Groups.GroupFCS, value); 
			}
		}

		public string GroupAdministrator 
		{
			get 
			{
				return get_strProp(WelleTec.Api.Common.Column.Groups.Admin);
			}
			set 
			{ 
				set_Prop(WelleTec.Api.Common.Column.Groups.Admin, value); 
			}
		}

		public string GroupAltAdministrator 
		{
			get 
			{
				return get_strProp(WelleTec.Api.Common.Column.Groups.AltAdmin);
			}
			set 
			{ 
				set_Prop(WelleTec.Api.Common.Column.Groups.AltAdmin, value); 
			}
		}

		public bool GroupMustHaveCover
		{
			get
			{
				// Each flag property masks one bit. For example, Flags = 6 makes both this bit-2
				// test and the bit-4 hold-for-preview test true, while LockDelegates needs bit 16.
				if ((get_intProp(WelleTec.Api.Common.Column.Groups.Flags) & 2) == 2)
					return true;
				else
					return false;
			}
		}

		public bool GroupMustHoldForPreview
		{
			get
			{
				if ((get_intProp(WelleTec.Api.Common.Column.Groups.Flags) & 4) == 4)
					return true;
				else
					return false;
			}
		}

		public bool LockDelegates
		{
			get
			{
				if ((get_intProp(WelleTec.Api.Common.Column.Groups.Flags) & 16) == 16)
					return true;
				else
					return false;
			}
		}

		public bool EditFromName
		{
			get
			{
				// EditFromName reads bit 2048 of FCSDlgCtrl1. The two fax-number properties read
				// bits 2 and 1 of FCSDlgCtrl2.
				if ((get_intProp(WelleTec.Api.Common.Column.Groups.FCSDlgCtrl1) & 2048) == 2048)
					return true;
				else
					return false;
			}
		}

		public bool EditGeneralFromFaxNumber
		{
			get
			{
				if ((get_intProp(WelleTec.Api.Common.Column.Groups.FCSDlgCtrl2) & 2) == 2)
					return true;
				else
					return false;
			}
		}

		public bool EditPrivateFromFaxNumber
		{
			get
			{
				if ((get_intProp(WelleTec.Api.Common.Column.Groups.FCSDlgCtrl2) & 1) == 1)
					return true;
				else
					return false;
			}
		}

		public string GroupID
		{
			get
			{
				// Read-only here; there is no setter for the group identifier.
				return get_strProp(WelleTec.Api.Common.Column.Groups.GroupID);
			}
		}
	}
}
