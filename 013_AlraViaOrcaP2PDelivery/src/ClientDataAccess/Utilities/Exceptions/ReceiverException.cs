using System;

namespace AlraVia.Orca.P2PDelivery.ClientDataAccess.Utilities.Exceptions
{
    /// <summary>
    /// A receiver step failed; ErrorCode holds the ApplicationCodes value as text.
    /// </summary>
    [Serializable]
    public class ReceiverException : Exception
    {
        public ReceiverException(string errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; private set; }
    }
}
