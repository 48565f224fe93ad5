/*
 * Builds an Install-WindowsFeature or Get-WindowsFeature command from the first two command-line
 * arguments, prints it, then runs it in a new PowerShell runspace and prints the text output. Main
 * picks the cmdlet from args[0]. QuoteFeatureList turns the comma-separated args[1] into quoted
 * PowerShell literals. RunScript runs the script through Out-String and joins the resulting
 * strings.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text;


namespace PowerShellToolsx64
{
    class Program
    {
        static void Main(string[] args)
        {
            string mycmd = "";
            string result = "";
            // Any other first argument leaves mycmd empty, so an empty script is run.
            if (args[0] == "-install")
            {
                mycmd = "Install-WindowsFeature " + QuoteFeatureList(args[1]);
            }
            if (args[0] == "-query")
            {
                mycmd = "Get-WindowsFeature " + QuoteFeatureList(args[1]);
            }

            Console.WriteLine( string.Format("Command = {0}", mycmd));

            try
            {
                result = PowerShellx64.RunScript(mycmd); 
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Error {0} Result = {1}", e.Message, result));

                return;
            }

            Console.WriteLine(string.Format("Result = {0}",result));
        }

        private static string QuoteFeatureList(string features)
        {
            // Each name is trimmed and its single quotes are doubled, so it stays inside one
            // single-quoted literal; "Web-Server, it's" becomes 'Web-Server','it''s'.
            return string.Join(",", features.Split(',')
                .Select(f => "'" + f.Trim().Replace("'", "''") + "'"));
        }

        public class PowerShellx64
        {

            public static string RunScript(string scriptText)
            {
                StringBuilder stringBuilder = new StringBuilder();
                try
                {
                    Runspace runspace = RunspaceFactory.CreateRunspace();
                    runspace.Open();
                    PowerShell pipeline = PowerShell.Create();
                    pipeline.Runspace = runspace;
                    // Out-String is added after the script, so the script's objects come back as
                    // formatted text.
                    pipeline.AddScript(scriptText);


                    // add an extra command to transform the script
                    // output objects into nicely formatted strings

                    pipeline.AddCommand("Out-String");


                    // execute the script
                    Collection<PSObject> results = pipeline.Invoke();



                    // close the runspace
                    runspace.Close();



                    foreach (PSObject obj in results)
                    {
                        stringBuilder.AppendLine(obj.ToString());
                    }
                }
                catch (Exception ex)
                {
                    // The failure message is added after any output already collected and returned
                    // as ordinary text, not thrown.
                    stringBuilder.Append("Error: " + ex.Message );
                }


                return stringBuilder.ToString();
            }
        }
    }
}
