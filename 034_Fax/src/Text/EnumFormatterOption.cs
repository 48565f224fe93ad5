namespace Fax.Text
{
    /// <summary>
    /// How an enum member's name is cased when it is formatted as text.
    /// </summary>
    public enum EnumFormatterOption
    {
        /// <summary>
        /// Leaves the name of the enum unchanged
        /// </summary>
        Default,

        /// <summary>
        /// changes the case of the 1st character of the enum name, 
        /// other characters are unchanged
        /// </summary>
        StartCaps,

        /// <summary>
        /// changes all characters in the enum name to lower case
        /// </summary>
        AllLower,
    }
}
