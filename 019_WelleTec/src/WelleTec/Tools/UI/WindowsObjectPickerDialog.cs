/*
 * Wraps the COM object picker: callers set a target computer, scopes and options, call Show with a
 * parent window handle, then read SelectedItems and DialogResult. Show builds the picker through
 * Initialize, which marshals the scope array into an unmanaged block held in ptrScopes, runs the
 * dialog, and when a data object comes back turns its selection list into WindowsObjectPickerItem
 * entries. Uninitialize frees that block in Show's finally and again in the finalizer; zeroing the
 * pointer after the free makes the second call a no-op.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	[CLSCompliant(false)]
	public class WindowsObjectPickerDialog
	{
		#region Private Members

		private	string						strTargetComputer;
		private	WindowsObjectPickerScope[]	scopes;
		private	bool						bMultiSelect;
		private	bool						bSkipTargetComputerDCCheck;
		private	string[]					astrAttributesToFetch;
		/// <summary>
		/// Selection from the last successful Show; starts as an empty array and is replaced only
		/// when the picker returns at least one item.
		/// </summary>
		private	WindowsObjectPickerItem[]	items;
		private	DialogResult				dialogResult;
		/// <summary>
		/// Unmanaged scope array owned by this object between Initialize and Uninitialize.
		/// </summary>
		private	IntPtr						ptrScopes;

		#endregion

		#region Flags

		/// <summary>
		/// Bits combined into DSOP_INIT_INFO.flOptions.
		/// </summary>
		private enum InfoFlags : uint
		{
			MultiSelect = 1,
			SkipTargetComputerDCCheck = 2,
		}

		/// <summary>
		/// Bit OR-ed into a scope's flScope.
		/// </summary>
		private enum ScopeFlags : uint
		{
			StartingScope = 1,
		}

		#endregion

		#region Constructors/Destructors

		public WindowsObjectPickerDialog()
		{
			strTargetComputer = "";
			scopes = null;
			bMultiSelect = false;
			bSkipTargetComputerDCCheck = false;
			astrAttributesToFetch = null;
			items = new WindowsObjectPickerItem[0];
			dialogResult = DialogResult.None;
			ptrScopes = IntPtr.Zero;
		}

		/// <summary>
		/// Runs the default constructor first; the target computer goes through its property so
		/// null becomes an empty string.
		/// </summary>
		public WindowsObjectPickerDialog(string strTargetComputer, WindowsObjectPickerScope[] scopes, bool bMultiSelect, bool bSkipTargetComputerDCCheck)
			: this()
		{
			TargetComputer = strTargetComputer;
			this.scopes = scopes;
			this.bMultiSelect = bMultiSelect;
			this.bSkipTargetComputerDCCheck = bSkipTargetComputerDCCheck;
		}

		/// <summary>
		/// Frees the scope block if it is still allocated when the object is collected.
		/// </summary>
		~WindowsObjectPickerDialog()
		{
			Uninitialize();
		}

		#endregion

		#region Public Interface

		#region Show

		public DialogResult Show(IntPtr parentHandle)
		{
			// Cancel stays the result unless a data object comes back; with null or empty scopes
			// the picker is never shown.
			dialogResult = DialogResult.Cancel;

			if(scopes != null && scopes.Length != 0)
			{
				try
				{
					WOPPrivate.IDataObject dataObj = null;
					WOPPrivate.IWindowsObjectPicker picker = Initialize();
					picker.InvokeDialog(parentHandle, out dataObj);
					if(dataObj != null)
					{
						ProcessSelections(dataObj);
						dialogResult = DialogResult.OK;
					}
				}
				finally
				{ Uninitialize(); }
			}

			return dialogResult;
		}

		#endregion

		#endregion

		#region Implementation

		#region Initialize

		/// <summary>
		/// Creates the picker and hands it the scopes and options; the scope block stays allocated
		/// in ptrScopes until Uninitialize.
		/// </summary>
		private WOPPrivate.IWindowsObjectPicker Initialize()
		{
			WOPPrivate.WindowsObjectPicker pickerObject = new WOPPrivate.WindowsObjectPicker();
			WOPPrivate.IWindowsObjectPicker picker = (WOPPrivate.IWindowsObjectPicker)pickerObject;

			if(scopes.Length != 0)
			{
				WOPPrivate.DSOP_SCOPE_INIT_INFO[] aScopeInfos = new WOPPrivate.DSOP_SCOPE_INIT_INFO[scopes.Length];
				int iScopeInfoSize = Marshal.SizeOf(typeof(WOPPrivate.DSOP_SCOPE_INIT_INFO));
				bool bStartingScopeSet = false;

				for(int iScope = 0; iScope < scopes.Length; iScope++)
				{
					WindowsObjectPickerScope scope = scopes[iScope];

					uint uiStartingScope = 0;
					// Only the first scope asking to be the starting scope gets the flag; later
					// requests are dropped.
					if(scope.StartingScope && !bStartingScopeSet)
					{
						uiStartingScope = (uint)ScopeFlags.StartingScope;
						bStartingScopeSet = true;
					}

					aScopeInfos[iScope].cbSize = (uint)iScopeInfoSize;
					aScopeInfos[iScope].flType = (uint)scope.Type;
					aScopeInfos[iScope].flScope = uiStartingScope | (uint)scope.ReturnedPathFormat | (uint)scope.Checkboxes;
					aScopeInfos[iScope].FilterFlags.Uplevel.flBothModes = (uint)scope.FilterUplevelBoth;
					aScopeInfos[iScope].FilterFlags.Uplevel.flMixedModeOnly = (uint)scope.FilterUplevelMixed;
					aScopeInfos[iScope].FilterFlags.Uplevel.flNativeModeOnly = (uint)scope.FilterUplevelNative;
					aScopeInfos[iScope].FilterFlags.flDownlevel = (uint)scope.FilterDownlevel;
					// A null or empty DC name is passed as null.
					aScopeInfos[iScope].pwzDcName = (scope.DCName != null && scope.DCName.Length > 0) ? scope.DCName : null;
					aScopeInfos[iScope].pwzADsPath = null;
					aScopeInfos[iScope].hr = 0;
				}

				// One contiguous block of scope structs: with three scopes of size s, scope i is
				// written at offset i*s.
				ptrScopes = Marshal.AllocHGlobal(iScopeInfoSize * aScopeInfos.Length);
				for(int iScope = 0; iScope < aScopeInfos.Length; iScope++)
					Marshal.StructureToPtr(aScopeInfos[iScope], new IntPtr(ptrScopes.ToInt64() + iScopeInfoSize * iScope), false);

				WOPPrivate.DSOP_INIT_INFO initInfo = new WOPPrivate.DSOP_INIT_INFO();
				initInfo.cbSize = (uint)Marshal.SizeOf(initInfo);
				// A null or empty target computer is passed as null.
				initInfo.pwzTargetComputer = (strTargetComputer != null && strTargetComputer.Length > 0) ? strTargetComputer : null;
				initInfo.cDsScopeInfos = (uint)aScopeInfos.Length;
				initInfo.aDsScopeInfos = ptrScopes;
				// Both options on gives 1 | 2 = 3.
				initInfo.flOptions = (bMultiSelect ? (uint)InfoFlags.MultiSelect : 0) | (bSkipTargetComputerDCCheck ? (uint)InfoFlags.SkipTargetComputerDCCheck : 0);
				initInfo.apwzAttributeNames = IntPtr.Zero;
				initInfo.cAttributesToFetch = 0;

				picker.Initialize(ref initInfo);
			}

			return picker;
		}

		#endregion

		#region Uninitialize

		private void Uninitialize()
		{
			Marshal.FreeHGlobal(ptrScopes);
			ptrScopes = IntPtr.Zero;
		}

		#endregion

		#region ProcessSelections

		/// <summary>
		/// Reads the selection list out of the returned data object into items, then unlocks and
		/// releases the storage medium.
		/// </summary>
		private void ProcessSelections(WOPPrivate.IDataObject dataObj)
		{
			WOPPrivate.STGMEDIUM medium = new WOPPrivate.STGMEDIUM();
			medium.tymed = 1;				// TYMED_HGLOBAL
			medium.hGlobal = IntPtr.Zero;
			medium.pUnkForRelease = null;

			WOPPrivate.FORMATETC format = new WOPPrivate.FORMATETC();
			// Asks for the clipboard format registered under this name, stored as an HGLOBAL.
			format.cfFormat = (ushort)DataFormats.GetFormat("CFSTR_DSOP_DS_SELECTION_LIST").Id;
			format.ptd = IntPtr.Zero;
			format.dwAspect = 1;			// DVASPECT_CONTENT
			format.lindex = -1;
			format.tymed = 1;				// TYMED_HGLOBAL

			dataObj.GetData(ref format, ref medium);

			// The selection list is read through the locked pointer to the HGLOBAL.
			IntPtr ptrLocked = WOPPrivate.PInvoke.GlobalLock(medium.hGlobal);
			try
			{
				IntPtr ptrCurrent = ptrLocked;
				// The block starts with the item count; with a count of zero, items keeps what it
				// held before.
				int iCount = Marshal.ReadInt32(ptrCurrent);
				if(iCount > 0)
				{
					items = new WindowsObjectPickerItem[iCount];

					// skip the item count and the fetched attribute count
					ptrCurrent = new IntPtr(ptrCurrent.ToInt64() + Marshal.SizeOf(typeof(uint)) * 2);

					for(int iItem = 0; iItem < iCount; iItem++)
					{
						// Selections are laid out back to back, so each read advances by one
						// DS_SELECTION.
						WOPPrivate.DS_SELECTION selection = (WOPPrivate.DS_SELECTION)Marshal.PtrToStructure(ptrCurrent, typeof(WOPPrivate.DS_SELECTION));
						ptrCurrent = new IntPtr(ptrCurrent.ToInt64() + Marshal.SizeOf(typeof(WOPPrivate.DS_SELECTION)));

						items[iItem] = new WindowsObjectPickerItem();
						items[iItem].Name = selection.pwzName;
						items[iItem].Path = selection.pwzADsPath;
						items[iItem].Class = selection.pwzClass;
						items[iItem].UPN = selection.pwzUPN;

						if(selection.pvarFetchedAttributes != IntPtr.Zero)
							items[iItem].FetchedAttributes = (string[])Marshal.GetObjectsForNativeVariants(selection.pvarFetchedAttributes, astrAttributesToFetch != null ? astrAttributesToFetch.Length : 0);
					}
				}
			}
			finally
			{
				// Runs even when reading fails, so the lock is dropped and the medium released.
				WOPPrivate.PInvoke.GlobalUnlock(ptrLocked);
				WOPPrivate.PInvoke.ReleaseStgMedium(ref medium);
			}
		}

		#endregion

		#endregion

		#region Properties

		#region TargetComputer

		public string TargetComputer
		{
			get { return strTargetComputer; }
			// Null is stored as an empty string.
			set { strTargetComputer = value != null ? value : ""; }
		}

		#endregion

		#region Scopes

		public WindowsObjectPickerScope[] Scopes
		{
			get { return scopes; }
			set { scopes = value; }
		}

		#endregion

		#region MultiSelect

		public bool MultiSelect
		{
			get { return bMultiSelect; }
			set { bMultiSelect = value; }
		}

		#endregion

		#region SkipTargetComputerDCCheck

		public bool SkipTargetComputerDCCheck
		{
			set { bSkipTargetComputerDCCheck = value; }
		}

		#endregion

		#region AttributesToFetch

		public string[] AttributesToFetch
		{
			set { astrAttributesToFetch = value; }
		}

		#endregion

		#region SelectedItems

		public WindowsObjectPickerItem[] SelectedItems
		{
			get { return items; }
		}

		#endregion

		#region DialogResult

		public DialogResult DialogResult
		{
			get { return dialogResult; }
		}

		#endregion

		#endregion
	}
}
