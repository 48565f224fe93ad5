using System;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace AlraVia.Orca.P2PDelivery.Common.Validation
{
    /// <summary>
    /// Validates parameters before calling a service and throws faults if parameters are not valid.
    /// </summary>
    public class ValidateParamatersOperationAttribute : Attribute, IOperationBehavior
    {
        /// <summary>
        /// AddBindingParameters
        /// </summary>
        /// <param name="operationDescription">operationDescription</param>
        /// <param name="bindingParameters">bindingParameters</param>
        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// ApplyClientBehavior
        /// </summary>
        /// <param name="operationDescription">operationDescription</param>
        /// <param name="clientOperation">clientOperation</param>
        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        /// <summary>
        /// ApplyDispatchBehavior
        /// </summary>
        /// <param name="operationDescription">operationDescription</param>
        /// <param name="dispatchOperation">dispatchOperation</param>
        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // Only the service side gets the inspector, because ApplyClientBehavior is empty. On a
            // client proxy this attribute therefore checks nothing. Each dispatch operation gets
            // its own inspector instance.
            dispatchOperation.ParameterInspectors.Add(new ParameterValidationInspector());
        }

        /// <summary>
        /// Validate
        /// </summary>
        /// <param name="operationDescription">operationDescription</param>
        public void Validate(OperationDescription operationDescription)
        {
        }
    }

    /// <summary>
    /// Verifies the parameters of the operations on the service implementation and throws faults if necessary.
    /// </summary>
    public class ParameterValidationInspector : IParameterInspector
    {
        /// <summary>
        /// AfterCall
        /// </summary>
        /// <param name="operationName">operationName</param>
        /// <param name="outputs">outputs</param>
        /// <param name="returnValue">returnValue</param>
        /// <param name="correlationState">correlationState</param>
        public void AfterCall(string operationName, object[] outputs, object returnValue, object correlationState)
        {
        }

        /// <summary>
        /// BeforeCall
        /// </summary>
        /// <param name="operationName">operationName</param>
        /// <param name="inputs">inputs</param>
        /// <returns>object</returns>
        public object BeforeCall(string operationName, object[] inputs)
        {
            // A null input array is refused before validation, while an empty array is passed on
            // to ValidateObjects.
            if (inputs == null)
            {
                throw new FaultException<ArgumentNullException>(new ArgumentNullException(string.Format(CultureInfo.CurrentCulture, P2PResources.ERROR_NO_INPUTS_VALIDATION, operationName)));
            }

            try
            {
                // Only PropertyValidationException is caught, so any other exception from
                // validation reaches WCF unchanged.
                ObjectValidation.ValidateObjects(inputs);
            }
            catch(PropertyValidationException fe)
            {
                #region Import Security Monitoring

                // A log entry is written only when the message equals this resource string
                // exactly. All other validation failures fault without one.
                if (fe.Message == P2PResources.ERROR_REQUESTVALIDATION)
                {
                    OperationContext ctx = OperationContext.Current;

                    MessageProperties requestProperties = ctx.IncomingMessageProperties;
                    // The caller's address comes from the remote endpoint property that the
                    // transport attaches to the incoming message.
                    System.ServiceModel.Channels.RemoteEndpointMessageProperty remProp = requestProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;

                    string IP = remProp.Address;

                    //// Insert log in database for unauthorized access to any Input Spooled service
                    ClientDataAccess.ComponentAuthorizationDataAccess objAuthorization = new ClientDataAccess.ComponentAuthorizationDataAccess();
                    // The log is written before the fault is thrown. If the insert throws, that
                    // exception propagates instead of the validation fault.
                    objAuthorization.InsertUnauthorizedAccess(operationName, IP, fe.Message);
                }

                #endregion Import Security Monitoring

                // fe.Message serves both as the fault reason and as the detail's message. The
                // detail also carries the operation, type and property names and the stack trace
                // text.
                throw new FaultException<ParamaterValidationException>(new ParamaterValidationException(operationName, fe.ParentTypeName,
               fe.PropertyName, fe.Message, fe.StackTrace), fe.Message);
            }

            // No correlation state is needed, so AfterCall receives null.
            return null;
        }
    }
}
