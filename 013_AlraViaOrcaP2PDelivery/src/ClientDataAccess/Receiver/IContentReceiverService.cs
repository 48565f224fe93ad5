namespace AlraVia.Orca.P2PDelivery.ClientDataAccess.Receiver {
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="urn:DALRORIA/P2PDelivery", ConfigurationName="Receiver.IContentReceiverService", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IContentReceiverService {
        
        // CODEGEN: Generating message contract since the wrapper name (InitiateTransmissionRequest) of message InitiateTransmissionRequest does not match the default value (InitiateTransmission)
        [System.ServiceModel.OperationContractAttribute(Action="urn:DALRORIA/P2PDelivery/IContentReceiverService/InitiateTransmission", ReplyAction="urn:DALRORIA/P2PDelivery/IContentReceiverService/InitiateTransmissionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Common.Validation.ParamaterValidationException), Action="urn:DALRORIA/P2PDelivery/IContentReceiverService/InitiateTransmissionParamaterValid" +
            "ationExceptionFault", Name="ParamaterValidationException", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Common.Validation")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.InitiateTransmissionResponse InitiateTransmission(AlraVia.Orca.P2PDelivery.ClientDataAccess.InitiateTransmissionRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (TransmitContentRequest) of message TransmitContentRequest does not match the default value (TransmitContent)
        [System.ServiceModel.OperationContractAttribute(Action="urn:DALRORIA/P2PDelivery/IContentReceiverService/TransmitContent", ReplyAction="urn:DALRORIA/P2PDelivery/IContentReceiverService/TransmitContentResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Common.Validation.ParamaterValidationException), Action="urn:DALRORIA/P2PDelivery/IContentReceiverService/TransmitContentParamaterValidati" +
            "onExceptionFault", Name="ParamaterValidationException", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Common.Validation")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.TransmitContentResponse TransmitContent(AlraVia.Orca.P2PDelivery.ClientDataAccess.TransmitContentRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (EndTransmissionRequest) of message EndTransmissionRequest does not match the default value (EndTransmission)
        [System.ServiceModel.OperationContractAttribute(IsTerminating=true, Action="urn:DALRORIA/P2PDelivery/IContentReceiverService/EndTransmission", ReplyAction="urn:DALRORIA/P2PDelivery/IContentReceiverService/EndTransmissionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Common.Validation.ParamaterValidationException), Action="urn:DALRORIA/P2PDelivery/IContentReceiverService/EndTransmissionParamaterValidat" +
            "ionExceptionFault", Name="ParamaterValidationException", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Common.Validation")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.EndTransmissionResponse EndTransmission(AlraVia.Orca.P2PDelivery.ClientDataAccess.EndTransmissionRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (SaveReceiverIdentityRequest) of message SaveReceiverIdentityRequest does not match the default value (SaveReceiverIdentity)
        [System.ServiceModel.OperationContractAttribute(IsTerminating=true, Action="urn:DALRORIA/P2PDelivery/IContentReceiverService/SaveReceiverIdentity", ReplyAction="urn:DALRORIA/P2PDelivery/IContentReceiverService/SaveReceiverIdentityResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Common.Validation.ParamaterValidationException), Action="urn:DALRORIA/P2PDelivery/IContentReceiverService/SaveReceiverIdentityParamaterV" +
            "alidationExceptionFault", Name="ParamaterValidationException", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Common.Validation")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.SaveReceiverIdentityResponse SaveReceiverIdentity(AlraVia.Orca.P2PDelivery.ClientDataAccess.SaveReceiverIdentityRequest request);

        [System.ServiceModel.OperationContractAttribute(IsTerminating=true, Action="urn:DALRORIA/P2PDelivery/IContentReceiverService/GetReceptionStatus", ReplyAction="urn:DALRORIA/P2PDelivery/IContentReceiverService/GetReceptionStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Common.Validation.ParamaterValidationException), Action="urn:DALRORIA/P2PDelivery/IContentReceiverService/GetReceptionStatusParamaterVa" +
            "lidationExceptionFault", Name="ParamaterValidationException", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Common.Validation")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.GetReceptionStatusResponse GetReceptionStatus(AlraVia.Orca.P2PDelivery.ClientDataAccess.GetReceptionStatusRequest request);
    }
}
