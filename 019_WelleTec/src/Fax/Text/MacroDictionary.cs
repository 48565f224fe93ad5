using System.Collections.Generic;

namespace Fax.Text
{
    /// <summary>
    /// Implements a dictionary that provides macros using a dictionary.
    /// </summary>
    public class MacroDictionary : IMacroDictionary
    {
        private readonly IDictionary<string, string> macros;

        /// <summary>
        /// Initializes a new instance of the <see cref="MacroDictionary"/> class.
        /// </summary>
        public MacroDictionary(IDictionary<string, string> macros)
        {
            // The dictionary is kept by reference, so later changes by the caller are visible
            // here; its own key comparer decides case sensitivity.
            this.macros = macros;
        }

        /// <summary>
        /// Gets a macro value for a certain macro key.
        /// </summary>
        /// <param name="macroName">The name of the macrok to lookup.</param>
        public string GetMacroValue(string macroName)
        {
            string macroValue;
            // A missing macro gives null rather than an exception.
            if( ! this.macros.TryGetValue(macroName, out macroValue))
            {
                return null;
            }
            return macroValue;
        }
    }
}
