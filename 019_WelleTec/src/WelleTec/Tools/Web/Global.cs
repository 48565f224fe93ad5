/*
 * Holds a process-wide trace source named for the common tools code.
 */
namespace WelleTec.Tools.Web
{
    using WelleTec.Tools.Diagnostics;

    public class Global
    {
        private Global()
        {
        }

        static public EzTrace trace = new EzTrace("WelleTecTools", "Common source code tools.");
    }
}
