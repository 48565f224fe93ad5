/*
 * Defines the WCF fault detail types that the service contracts list in FaultContract and that
 * clients receive inside FaultException<T>. Each wraps an Exception through ExceptionDetail, which
 * captures its message, type and stack trace. RuleFault is the base of the rule faults, and
 * UniqueRuleFault also carries a value name.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Grappler
{
    public class GrapplerFaults
    {
	    [DataContract]
        public class RuleFault : ExceptionDetail
        {
            public RuleFault(Exception e) : base(e) { }
        }

        [DataContract]
        public class GeneralFault : ExceptionDetail
        {
            public GeneralFault(Exception e) : base(e) { }
        }

        [DataContract]
        public class UniqueRuleFault : RuleFault
        {
            public UniqueRuleFault(Exception e, string uniqueValueName) : base(e)
            {
                UniqueValueName = uniqueValueName;
            }

            [DataMember]
            public string UniqueValueName { get; set; }
        }

        [DataContract]
        public class ItemNotFoundFault : RuleFault
        {
            public ItemNotFoundFault(Exception e) : base(e) { }
        }

        [DataContract]
        public class DataTimeoutFault : RuleFault
        {
            public DataTimeoutFault(Exception e) : base(e) { }
        }
    }
}
