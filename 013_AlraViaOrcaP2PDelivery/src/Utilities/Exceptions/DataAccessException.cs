using System;

namespace AlraVia.Orca.P2PDelivery.Utilities.Exceptions
{
    /// <summary>
    /// A P2P database call failed or its stored procedure reported an error.
    /// </summary>
    [Serializable]
    public class DataAccessException : Exception
    {
        public DataAccessException(string message) : base(message) { }
        public DataAccessException(string message, Exception innerException) : base(message, innerException) { }
    }
}
