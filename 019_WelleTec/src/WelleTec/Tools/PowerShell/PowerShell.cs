using System;
using System.Text;

namespace WelleTec.Tools.PowerShell
{
	/// <summary>
	/// This class encapsulates all of the code to run a PowerShell script stored as a string.
	/// </summary>
	public class PowerShell
	{
        /// <summary>
        /// This method will run a script that is stored as a string and return the output.
        /// </summary>
        /// <param name="scriptText">The PowerShell code to run</param>
        /// <returns>The result of the execution</returns>
        public static string RunScript(string scriptText)
        {
            // Errors are not thrown; they come back as text beginning "Error: " appended after any
            // output gathered so far.
            StringBuilder output = new StringBuilder();

            try
            {
                // create a new hosted PowerShell instance using the default runspace.
                System.Management.Automation.Runspaces.Runspace runSpace = System.Management.Automation.Runspaces.RunspaceFactory.CreateRunspace();
                runSpace.Open();

                var pipeline = System.Management.Automation.PowerShell.Create();
                pipeline.Runspace = runSpace;
                pipeline.AddScript(scriptText);

                // Out-String turns the objects into formatted text the way the console would print
                // them.
                pipeline.AddCommand("Out-String");
                var results = pipeline.Invoke();
                // The runspace is not closed if Invoke throws.
                runSpace.Close();

                foreach (var result in results)
                {
                    output.AppendLine(result.ToString());
                }
            }
            catch (Exception e)
            {
                output.Append("Error: " + e.Message);
            }

            return output.ToString();
        }
	}
}
