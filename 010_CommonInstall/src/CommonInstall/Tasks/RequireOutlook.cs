/*
 * Requires Outlook 2007, 2010 or 2013, detected from the CurVer entry of the Outlook.Application
 * class in HKCR. The evaluate step stores the detected major version on the shared environment. It
 * returns Complete for 12, 14 or 15 and otherwise asks the user to act.
 */
using System;

using WelleTec.Tools.Localization;

namespace CommonInstall.Tasks
{
	public class RequireOutlook : InstallTask
	{
		#region Localized Text

		private static readonly Localizer loc = new Localizer();

		#endregion

		#region Constructors

		public RequireOutlook()
		{
			Name = loc.Get ("Name", "Microsoft Outlook");
			ShortName = loc.Get ("ShortName", "Outlook");
			Description = loc.Get ("Description", "Microsoft Outlook is required.");
		}

		#endregion

		#region Methods

		protected override TaskWizard.TaskVerdict OnEvaluate ()
		{
			// Stored on Manager.Environment, which holds the value beyond this call, even when the
			// check fails.
			Manager.Environment.OutlookVersion = GetOfficeVersion ();

			if (Manager.Environment.OutlookVersion == 12 || Manager.Environment.OutlookVersion == 14 || Manager.Environment.OutlookVersion == 15)
			{
				return TaskWizard.TaskVerdict.Complete;
			}
			UserMessage = loc.Get ("Message", "You must install Microsoft Outlook 2007, 2010 or 2013.");
			return TaskWizard.TaskVerdict.RequiresUserAction;
		}

		/// <summary>
		/// Returns 0 when the key is missing, the value has no dot, or parsing fails.
		/// </summary>
		private int GetOfficeVersion()
		{
			Microsoft.Win32.RegistryKey oKey = null;

			try
			{
				oKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Outlook.Application\\CurVer",false);
				if (oKey != null)
				{
					string sValue = oKey.GetValue("", "").ToString ();
					oKey.Close ();

					// Example: "Outlook.Application.15" has its last dot before "15", and Convert
					// gives 15. A non-numeric suffix throws, and the catch falls through to 0.
					int dotIndex = sValue.LastIndexOf(".");
					if (dotIndex >= 0)
					{
						sValue = sValue.Remove (0, dotIndex + 1);
						return Convert.ToInt32(sValue);
					}
				}
			}
			catch (Exception) 
			{ 
				if (oKey != null)
					oKey.Close (); 
			}
			
			return 0;
		}
		#endregion

	}

}
