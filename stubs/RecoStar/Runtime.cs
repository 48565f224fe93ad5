// Stand-in for the RecoStar OCR engine's .NET SDK (namespace RecoStar.Runtime): the runtime licence and the
// engine's message handler, only the members OCEBaseClass calls. The engine is not installed here, so, like a
// licence server that is not reachable, RSOLicense never grants a licence: LoadFromFile always refuses.
using System;

namespace RecoStar.Runtime
{
    public static class RSOLicense
    {
        public static void LoadFromFile(string fileName)
        {
            DefaultMessageHandler.LastError = "No RecoStar runtime licence: the OCR engine is not installed on this machine.";
            throw new InvalidOperationException(DefaultMessageHandler.LastError + " (" + fileName + ")");
        }
    }

    public class DefaultMessageHandler
    {
        internal static string LastError = "";

        public void Register() { }

        public void Unregister() { }

        /// <summary>The text of the engine's last error.</summary>
        public static string GetErrorDescription() { return LastError; }

        /// <summary>Every engine call below refuses with this error: there is no engine here.</summary>
        internal static bool Refuse()
        {
            LastError = "The RecoStar OCR engine is not installed on this machine.";
            return false;
        }
    }
}
