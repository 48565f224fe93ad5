/*
 * Text-writer trace listener that also carries an Orca module tag; writing is inherited unchanged,
 * and the module is only stored, set through the stream constructor or the property.
 */
using System.Diagnostics;
using System.IO;
using AlraVia.Orca.P2PDelivery.Utilities.Logger;

namespace AlraVia.Orca.P2PDelivery.Utilities.TraceLogger
{
    class GenericTraceListener : TextWriterTraceListener
    {
        public GenericTraceListener()
        {
        }

        public GenericTraceListener(Stream stream, LoggerEnums.OrcaModules orcaModule)
            : base(stream)
        {
            this.OrcaModule = orcaModule;
        }

        private LoggerEnums.OrcaModules _orcaModule;

        public LoggerEnums.OrcaModules OrcaModule
        {
            get { return _orcaModule; }
            set { _orcaModule = value; }
        }
    }
}
