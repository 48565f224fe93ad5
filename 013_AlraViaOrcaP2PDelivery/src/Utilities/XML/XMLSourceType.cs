namespace AlraVia.Orca.P2PDelivery.Utilities.XML
{
    /// <summary>
    /// XML Source of data type
    /// </summary>
    public enum XmlSourceType
    {
        /// <summary>
        /// Values are numbered from zero, so File is the default of an unset field.
        /// </summary>
        File,
        Content
    }
}
