/*
 * Sets the account for the IsoConv conversion service and grants that account DCOM rights. Saving
 * first lets the base class update the service credentials, then runs RFDCOMPerm.exe once per
 * listed AppID with the new user and password, and finally asks whether to reboot, leaving the
 * answer in RestartRequested and the shutdown reason in RestartMessage. The static helpers let
 * other code grant the rights and prompt for or perform the reboot without an instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Machine;

namespace RFServiceConfig.ServiceAccount
{
   public class IsoConvServiceAccountConfigLogic : ServiceAccountConfigLogic
   {
      static readonly Localizer loc = new Localizer();

      protected override ProductInfo.Service Service
      {
         get { return ProductInfo.Service.IsoConv; }
      }

      /// <summary>
      /// Shown in the account dialog opened by the base OnModify, so the user sees the restart
      /// warning before choosing an account.
      /// </summary>
      protected override string Instructions
      {
          get { return ServiceAccountChangeMessage; }
      }

      /// <summary>
      /// The message that appears in the Service Account Picker UI and in the reboot dialog for this ConfigLogic.
      /// </summary>
      public static string ServiceAccountChangeMessage
      {
          get { return loc.Get("PickerInstructions", "If this account will be used for server-side application conversion of Office 2010 or later documents, the server must be restarted before conversion can occur."); }
      }

      public override string Title
      {
         get { return loc.Get("Title", "WelleTec Conversion Engine Service Account"); }
      }

      protected override IEnumerable<ProductInfo.Service> OnGetServicesToRestart()
      {
         return new[] { ProductInfo.Service.IsoConv };
      }

      protected override IEnumerable<ProductInfo.Service> OnGetServicesToUpdate()
      {
         return OnGetServicesToRestart();
      }

      /// <summary>
      /// Order matters: if the base save throws, no DCOM rights are changed and no reboot prompt
      /// appears.
      /// </summary>
      protected override void OnSaveData()
      {
         base.OnSaveData();

         UpdateDcomPermissions(Credentials);

         // Blocks on a modal Yes/No box; RestartRequested is true only when the user picks Yes.
         this.RestartRequested = PromptForDcomReboot(ServerName, Title);
         this.RestartMessage = GetRestartMessage();
      }

      private static string GetRestartMessage()
      {
         return loc.Get("RebootPerServiceAccountChange.Reason", "Shutting down to facilitate server-side application conversion for Office 2010 or later documents.");
      }

      /// <summary>
      /// Creates the system-profile Desktop folders under both System32 and SysWOW64; an existing
      /// folder is left alone and an IOException is ignored, while other exceptions such as access
      /// denial still propagate.
      /// </summary>
      private static void CreateDesktopFolders()
      {
         List<string> paths = new List<string>
         {
            @"C:\Windows\SysWOW64\config\systemprofile\Desktop",
            @"C:\Windows\System32\config\systemprofile\Desktop"
         };

         foreach(var path in paths)
         {
            try
            {
               var dir = new DirectoryInfo(path);
               if(!dir.Exists)
               {
                  dir.Create();
               }
            }
            catch(IOException)
            { }
         }
      }
      /// <summary>
      /// Shuts down serverName with the IsoConv reason only if the user answers Yes; otherwise does
      /// nothing.
      /// </summary>
      public static void PromptForDcomRebootAndDoIt(string serverName, string title)
      {
         if(PromptForDcomReboot(serverName, title))
         {
            WindowsShutdown.Shutdown(serverName, GetRestartMessage());
         }
      }

      /// <summary>
      /// The box has no owner window; any answer other than Yes returns false.
      /// </summary>
      public static bool PromptForDcomReboot(string serverName, string title)
      {
         var promptMessage = ServiceAccountChangeMessage + "\n\n" + loc.Get("RebootPerServiceAccountChange.Question", "Would you like to reboot now?");
         return MessageBox.Show(null, promptMessage, title, MessageBoxButtons.YesNo) == DialogResult.Yes;
      }
      /// <summary>
      /// The executable is expected in the product's root folder, which also serves as its working
      /// directory; the optional trace receives one line per AppID.
      /// </summary>
      public static void UpdateDcomPermissions(WelleTec.Tools.Credentials.ServiceCredentials cred, EzTrace trace = null)
      {
         var RFCommon = ProductInfo.GetLogicalFolder("", ProductInfo.LogicalFolder.Root);
         var exe = Path.Combine(RFCommon, "RFDCOMPerm.exe");

         List<string> appIds = new List<string>
         {
            "{00020830-0000-0000-C000-000000000046}",
            "{00020812-0000-0000-C000-000000000046}",
            "{00020827-0000-0000-C000-000000000046}",
            "{00020800-0000-0000-C000-000000000046}",
            "{91493441-5A91-11CF-8700-00AA0060263B}",
            "{048EB43E-2059-422F-95E0-557DA96038AF}",
            "{65235197-874B-4A07-BDC5-E65EA825B718}",
            "{18A06B6B-2F3F-4E2B-A611-52BE631B2D22}",
            "{00020906-0000-0000-C000-000000000046}",
            "{84F66100-FF7C-4fb4-B0C0-02CD7FB668FE}",
            "{00021A14-0000-0000-C000-000000000046}",
            "{21E17C2F-AD3A-4b89-841F-09CFE02D16B7}"
         };

         // the above list requires that the "Desktop" folder exist... but if it doesn't the call silently fails to do any of the well-known application permissions. We should add these 
         // to enable this functionality when IsoConv is configured.
         CreateDesktopFolders();

         // make an argument list for each type ID and execute it with RFDCOMPerm.exe
         foreach(var appId in appIds)
         {
            // Both credentials pass through QuoteArgument so spaces, quotes and backslashes reach
            // the executable inside single arguments.
            var args = $"-runas {appId} {QuoteArgument(cred.UsernameResolved)} {QuoteArgument(cred.PasswordResolved)}";

            // make a process info object and set the InvocationArgs so that when we .Start() it, we pass in the appropriate parameters.
            var progInfo = new ProcessStartInfo
            {
                  FileName = exe,
                  Arguments = args,
                  WorkingDirectory = RFCommon,
                  RedirectStandardOutput = true,
                  RedirectStandardError = true,
                  UseShellExecute = false,
                  CreateNoWindow = true
            };

            if(trace != null)
            {
               var trcArgs = $"-runas {appId} \"{cred.UsernameResolved}\" "; // NOTE: to avoid logging the user's password, we will just exclude the password from the trace log.
               trace.Info($"WelleTec Conversion Engine upgrade: Executing: {progInfo.FileName} {trcArgs}");
            }

            Console.WriteLine("Executing: {0} {1}", progInfo.FileName, $"-runas {appId} \"{cred.UsernameResolved}\" ");
            // Waits up to one minute per AppID, then moves on whether or not the process has
            // finished; its exit code is not examined.
            using(var process = Process.Start(progInfo))
            {
               if(process != null)
               {
                  process.WaitForExit((int)TimeSpan.FromMinutes(1).TotalMilliseconds);
               }
            }
         }
      }

      /// <summary>
      /// Quotes a value under the Windows command-line parsing rules, where backslashes matter only
      /// before a quote: a run of backslashes ahead of a quote is doubled plus one escape, and a
      /// trailing run is doubled because the closing quote follows. For example a\"b becomes
      /// "a\\\"b" and C:\dir\ becomes "C:\dir\\".
      /// </summary>
      private static string QuoteArgument(string value)
      {
         // Null becomes an empty quoted argument, which keeps the later arguments in their
         // positions.
         if(value == null)
         {
            return "\"\"";
         }

         var sb = new StringBuilder("\"");
         int backslashes = 0;
         foreach(var c in value)
         {
            if(c == '\\')
            {
               backslashes++;
               continue;
            }

            if(c == '"')
            {
               sb.Append('\\', backslashes * 2 + 1);
            }
            else
            {
               sb.Append('\\', backslashes);
            }
            sb.Append(c);
            backslashes = 0;
         }
         sb.Append('\\', backslashes * 2);
         sb.Append('"');
         return sb.ToString();
      }
   }
}
