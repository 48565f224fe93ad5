using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraVia.Orca.P2PDelivery.Common.Contracts
{
    /// <summary>
    /// Data contract used to serialize all of the common properties for the derived faults.
    /// It is the base fault that the the services will used to notify the client by throwing faults. 
    /// Each service operations definition will explicitly include the specific faults that it throws.
    /// </summary>
    [DataContract]
    public abstract class BaseFault
    {
        /// <summary>
        /// An empty Constructor of base fault
        /// </summary>
        public BaseFault()
        {

        }

        /// <summary>
        /// An overloaded Constructor of base fault.
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="stackTrace">stackTrace</param>
        public BaseFault(string message, string stackTrace)
        {
            // Both values are DataMembers, so whatever is passed here, including stack trace text,
            // is serialized into the fault detail sent to the client.
            this.Message = message;
            this.StackTrace = stackTrace;
        }

        /// <summary>
        /// Gets or sets Message
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets Stack Trace
        /// </summary>
        [DataMember]
        public string StackTrace { get; set; }   
    }
}
