/*
 * Text-writer trace listener that keeps only lines prefixed with the ProxyReceiver module name and
 * writes each one as the current time, " : " and the rest of the message.
 */
using System.Diagnostics;
using System.IO;
using AlraVia.Orca.P2PDelivery.Utilities.Logger;

namespace AlraVia.Orca.P2PDelivery.Utilities.TraceLogger
{
    class ProxyReceiverTraceListener : TextWriterTraceListener
    {
        public ProxyReceiverTraceListener()
        {
        }

        public ProxyReceiverTraceListener(Stream stream)
            : base(stream)
        {

        }
        public override void WriteLine(string message)
        {
            string moduleType = LoggerEnums.OrcaModules.ProxyReceiver.ToString();

            // Other lines are dropped; "ProxyReceiverStarted" is written as "<time> : Started".
            // Only WriteLine filters this way.
            if (message.StartsWith(moduleType))
            {
                base.Write(System.DateTime.Now.ToString());
                base.Write(" : ");
                base.WriteLine(message.Substring(moduleType.Length));
            }
        }
    }
}
