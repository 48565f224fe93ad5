using System;
using System.Linq;
using System.Runtime.Serialization;
using AlraVia.Orca.P2PDelivery.Common.Contracts;

namespace AlraVia.Orca.P2PDelivery.Common.Validation
{
    /// <summary>
    /// Data fault thrown to the client from a WCF service when a parameter validation exception has been thrown due
    /// to incorrect validation on any of the imported type.
    /// </summary>
    [DataContract]
    public class ParamaterValidationException : BaseFault
    {
        /// <summary>
        /// Overloaded constructor of Paramater Validation Exception takes five params.
        /// </summary>
        /// <param name="operationName">operation name</param>
        /// <param name="parentTypeName">type name</param>
        /// <param name="propertyName">property name</param>
        /// <param name="message">message</param>
        /// <param name="stackTrace">stack trace</param>
        public ParamaterValidationException(string operationName, string parentTypeName, string propertyName, string message, string stackTrace)
            : base(message, stackTrace)
        {
            // Despite its name, this type derives from BaseFault, not Exception. It travels as the
            // detail of FaultException<ParamaterValidationException>. DataContractSerializer does
            // not call constructors when reading it back, so a client gets these values from the
            // message. Any of the three names may be null; nothing here checks them.
            this.OperationName = operationName;
            this.ParentTypeName = parentTypeName;
            this.PropertyName = propertyName;
        }
 
        /// <summary>
        /// Gets or sets Operation Name
        /// </summary>
        [DataMember]
        public string OperationName { get; set; }

        /// <summary>
        /// Gets or sets Parent Type Name
        /// </summary>
        [DataMember]
        public string ParentTypeName { get; set; }

        /// <summary>
        /// Gets or sets Property Name
        /// </summary>
        [DataMember]
        public string PropertyName { get; set; }
    }
}
