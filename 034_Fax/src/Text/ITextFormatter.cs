namespace Fax.Text
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// IMacroDictionary is an interface that retrieves a dictionary 
    /// which retrives the source of a replacement value for a macro name
    /// </summary>
    public interface IMacroDictionary
    {
        /// <summary>
        /// GetMacroValue retrives the text replacement for a macro name
        /// </summary>
        /// <param name="macroName">the name of the macro to look up</param>
        /// <returns>the text that replaces the macro</returns>
        string GetMacroValue(string macroName);
    }

    /// <summary>
    /// IMacroExpander represents an object that can expand macros in a given text
    /// </summary>
    public interface IMacroExpander
    {
        /// <summary>
        /// Macros are looked up in the dictionaries that have been added.
        /// </summary>
        void Add(IMacroDictionary dictionary);
        bool Remove(IMacroDictionary dictionary);
        IEnumerable<IMacroDictionary> Expanders();
        /// <summary>
        /// Replaces the macro names in the text using the added dictionaries.
        /// </summary>
        string ExpandMacros(string text);
    }

    /// <summary>
    /// Specifies where to put the ellipsis in a shortened string.
    /// </summary>
    public enum StringEllipsisificationLocation
    {
        /// <summary>
        /// This also disables the ellipsis in a shortened string
        /// </summary>
        None = 0,
        /// <summary>
        /// Where the ellipsis goes when a string is cut short.
        /// </summary>
        Beginning,
        Middle,
        End
    }

    /// <summary>
    /// Basic formatting modes which may be applied to strings
    /// </summary>
    public enum TextFormatterOption
    {
        /// <summary>
        /// Leaves the string as passed
        /// </summary>
        Default,

        /// <summary>
        /// Lowercases the first letter of string, and leaves the
        /// remaining characters with their original case
        /// </summary>
        StartCaps,

        /// <summary>
        /// lowercases the entire string
        /// </summary>
        AllLower,
    }

    /// <summary>
    /// Each member is its own bit so they can be combined; All is 63.
    /// </summary>
    [Flags]
    public enum TimeComponents
    {
        Days            = 1,            // ... 2 ^ 0
        Hours           = Days << 1,    // ... 2 ^ 1
        Minutes         = Hours << 1,   // ... 2 ^ 2
        Seconds         = Minutes << 1, // ... 2 ^ 3
        Milliseconds    = Seconds << 1, // ... 2 ^ 4
        Microseconds    = Milliseconds << 1, // ... 2 ^ 5
        All             = Days | Hours | Minutes | Seconds | Milliseconds | Microseconds
    }
}
