using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using AlraVia.Orca.P2PDelivery.Utilities.Providers;

namespace AlraVia.Orca.P2PDelivery.Utilities.Logger
{
    public static class LoggerEnums
    {
        /// <summary>
        /// The ORCA modules that write trace lines. Each line starts with the module name, which the trace
        /// listeners and filters in Utilities.TraceLogger select on.
        /// </summary>
        public enum OrcaModules { Transmitter, Receiver, ProxyReceiver, Registrar }
    }

    /// <summary>
    /// Trace writer of one ORCA module. Lines go to System.Diagnostics.Trace as "Module : LEVEL : message",
    /// filtered by the level read from the appSettings value LogMode (a TraceLevel name; Error when absent).
    /// </summary>
    public class P2PTrace : LoggingProviderBase
    {
        private static readonly Dictionary<LoggerEnums.OrcaModules, P2PTrace> instances = new Dictionary<LoggerEnums.OrcaModules, P2PTrace>();
        private readonly LoggerEnums.OrcaModules _module;

        private P2PTrace(LoggerEnums.OrcaModules module)
        {
            _module = module;
            TraceLevel level;
            Level = Enum.TryParse(ConfigurationManager.AppSettings[LogModeKey], true, out level) ? level : TraceLevel.Error;
        }

        public static P2PTrace GetInstance(LoggerEnums.OrcaModules module)
        {
            lock (instances)
            {
                P2PTrace trace;
                if (!instances.TryGetValue(module, out trace))
                    instances[module] = trace = new P2PTrace(module);
                return trace;
            }
        }

        private void Write(bool enabled, string level, string message, LoggerEnums.OrcaModules module)
        {
            if (enabled)
                Trace.WriteLine(module + " : " + level + " : " + message);
        }

        public override void Error(string message, LoggerEnums.OrcaModules module) { Write(TraceError, "ERROR", message, module); }
        public override void Warning(string message, LoggerEnums.OrcaModules module) { Write(TraceWarning, "WARNING", message, module); }
        public override void Info(string message, LoggerEnums.OrcaModules module) { Write(TraceInfo, "INFO", message, module); }
        public override void Verbose(string message, LoggerEnums.OrcaModules module) { Write(TraceVerbose, "VERBOSE", message, module); }

        public void Error(string message, Exception ex, LoggerEnums.OrcaModules module) { Error(message + Environment.NewLine + ex, module); }
        public void Error(string message, Exception ex) { Error(message, ex, _module); }
        public void Error(string message) { Error(message, _module); }
        public void Warning(string message) { Warning(message, _module); }
        public void Info(string message) { Info(message, _module); }
        public void Verbose(string message) { Verbose(message, _module); }
    }
}
