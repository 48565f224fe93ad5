namespace AlraVia.Orca.P2PDelivery.ClientDataAccess
{
    /// <summary>
    /// Specifies the DataProvider
    /// </summary>
    public enum DataProvider
    {
        /// <summary>
        /// SQLProvider
        /// </summary>
        SQLProvider = 1,
        
        /// <summary>
        /// XMLProvider
        /// </summary>
        XMLProvider = 2
    }

}
