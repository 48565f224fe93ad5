using System;
using Fax.Localization;

namespace Fax.Applications
{
    /// <summary>
    ///     Information about an AlraVia application that may not be available to all callers or in all environments
    /// </summary>
    public class AppInfo<TCore, TRuntime> : IFormattable
        where TCore : AppCoreInfo
        where TRuntime : AppRuntimeInfo
    {
        /// <summary>
        /// Both caches start null and are filled on first read; a provider that returns null is
        /// called again on each later read.
        /// </summary>
        private TCore core;
        private TRuntime runtime;

        protected AppInfo() { }

        public AppInfo(IAppCoreInfoProvider coreInfoProvider, IAppRuntimeInfoProvider runtimeInfoProvider)
        {
            CoreInfoProvider = coreInfoProvider;
            RuntimeInfoProvider = runtimeInfoProvider;
        }

        protected IAppCoreInfoProvider CoreInfoProvider { get; set; }
        protected IAppRuntimeInfoProvider RuntimeInfoProvider { get; set; }

        /// <summary>
        ///     Gets core information for the current application, which is always available.
        /// </summary>
        /// <value>
        ///     The core information about the current application.
        /// </value>
        public TCore Core
        {
            get
            {
                if (core == null)
                {
                    // The cast throws InvalidCastException if the provider returns a plain
                    // AppCoreInfo while TCore is a derived type.
                    core = (TCore)CoreInfoProvider.Get();
                }
                return core;
            }
        }

        /// <summary>
        ///     Gets runtime information for the current application, which may not be available to all callers or in all environments.
        /// </summary>
        /// <value>
        ///     The runtime information about the current application.
        /// </value>
        public TRuntime Runtime
        {
            get
            {
                if (runtime == null)
                {
                    // Reading Runtime always forces Core first, because the runtime provider is
                    // given the core information.
                    runtime = (TRuntime)RuntimeInfoProvider.Get(Core);
                }
                return runtime;
            }
        }

        public override string ToString()
        {
            return ToString(null, null);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Only a null provider is accepted; any culture or format provider throws rather than
            // being ignored.
            if (formatProvider != null) throw new ArgumentOutOfRangeException("formatProvider", String.Format((string)new LocalizedString(GetType(), "UnknownProvider", "Unknown provider '{0}'."), formatProvider));
            if (format == null) format = "G";
            if (format != "G" && format != "H") throw new ArgumentOutOfRangeException(String.Format((string)new LocalizedString(GetType(), "UnknownFormat", "Unknown format '{0}' was requested."), format));

            // "G" gives plain text with two-space indents and the platform newline, "H" gives HTML
            // with three non-breaking spaces and a br tag; every other format throws.
            var indent = (format == "G" ? "  " : "&nbsp;&nbsp;&nbsp;");
            var newLine = (format == "G" ? Environment.NewLine : "<br />");

            var result = String.Format(
                "{0}Core Info:{1}{0}{2}{1}{0}Runtime Info:{1}{0}{3}{1}",
                indent,
                newLine,
                Core,
                Runtime);

            return result;
        }
    }
}
