/*
 * Adds a send-fax item to the document menu and runs it. Init hands this instance and the
 * application to a VBConnector and keeps both in static fields, which Terminate releases.
 * GetMenuItems adds the verb once and enables it only when profiles are selected. ExecuteMenuItem
 * passes that verb's profiles to a wrapper created on first use.
 */
using System.Runtime.InteropServices;
using Hummingbird.DM.Extensions.Interop.DOCSObjects;
using Hummingbird.DM.Extensions.Interop.VHELPER;
using WelleTec;

namespace RFeDocsOMExtender
{
	[ComVisible(true)]
	[Guid("2D89BD3C-1AEB-42CB-8F3E-81AD5776B281")]
	[ProgId("RFeDocsOMExtender.RfMenu")]
	[ClassInterface(ClassInterfaceType.None)]
	public class RfMenu : IOMEventHandler, IOMDocumentMenuSink
	{
		private const string SendFaxVerb = "WELLETECSend";
		private const int StateReady = 0;
		private const int StateDisabled = 131075;

		private IRFWrapper wrapper;
		private static IApplication _dmApp;
		private static VBConnector _connector;
		public static IApplication DmApp {get {return _dmApp;}}

		#region IOMEventHandler Members

		void IOMEventHandler.Init(IApplication pApp)
		{
			_connector = new VBConnector();
			int cookie = ((IVBConnector)_connector).Connect(pApp, this);
			_dmApp = pApp;
		}

		void IOMEventHandler.Terminate(IApplication pApp)
		{
			// Both COM references are fully released and the fields nulled, so DmApp reads null
			// after Terminate.
			if (DmApp != null)
				Marshal.FinalReleaseComObject(DmApp);
			if (_connector != null)
				Marshal.FinalReleaseComObject(_connector);
			_dmApp = null;
			_connector = null;
		}

		#endregion

		#region IOMDocumentMenuSink Members

		private IRFWrapper GetWrapper()
		{
			// Caching means the factory, with its hook setup, runs at most once per RfMenu
			// instance.
			if (wrapper != null)
				return wrapper;
			wrapper = RFWrapperFactory.Create();
			return wrapper;
		}

		short IOMDocumentMenuSink.ExecuteMenuItem(IDocProfiles pProfiles, string bstrCmdId)
		{
			var w = GetWrapper();
			switch (bstrCmdId)
			{
				case SendFaxVerb:
					w.SendFax(pProfiles);
					break;
				// Any other command ID returns 2; the handled send verb returns 1.
				default:
					return 2;
			}
			return 1;
		}

		void IOMDocumentMenuSink.GetMenuItems(IDocProfiles pProfiles, ControlMenu pMenu)
		{
			var verbs = pMenu.GetMenu();

			bool menuAlreadyPresent = false;
			// The verb collection is 1-based, so i runs from 1 to Count; finding the ID anywhere
			// prevents adding it twice.
			for (int i = 1; i <= verbs.Count; i++)
			{
				if (verbs[i].ID == SendFaxVerb)
					menuAlreadyPresent = true;
			}
			if (!menuAlreadyPresent)
			{
				var textForSendFaxVerb = new Fax.Localization.LocalizedString(GetType(), "Send.VerbName", "Send Fax via WelleTec");
				pMenu.AddVerb(SendFaxVerb, (string)textForSendFaxVerb,
				              "DOCSOPEN.DOCUMENT",
				              "DOCSOPEN.VIEW",
				              0);
			}
			// A null or empty selection disables the verb, so SendFax is never offered without
			// documents.
			if (pProfiles != null && pProfiles.Count > 0)
			{
				pMenu.ChangeState(SendFaxVerb, StateReady);
			}
			else
			{
				pMenu.ChangeState(SendFaxVerb, StateDisabled);
			}
		}

		void IOMDocumentMenuSink.SelectionChanged(IDocProfiles pProfiles, ControlMenu pMenu)
		{
		}

		#endregion
	}
}
