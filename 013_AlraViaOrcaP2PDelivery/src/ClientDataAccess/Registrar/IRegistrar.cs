namespace AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar {
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Registrar.IRegistrar")]
    public interface IRegistrar {
        
        // CODEGEN: Generating message contract since the wrapper name (UpdatePeerRegistrationRequest) of message UpdatePeerRegistrationRequest does not match the default value (UpdatePeerRegistration)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRegistrar/UpdatePeerRegistration", ReplyAction="http://tempuri.org/IRegistrar/UpdatePeerRegistrationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Registrar.Contracts.RegistrarFault), Action="http://tempuri.org/IRegistrar/UpdatePeerRegistrationRegistrarFaultFault", Name="RegistrarFault", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Registrar.Contracts")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.UpdatePeerRegistrationResponse UpdatePeerRegistration(AlraVia.Orca.P2PDelivery.ClientDataAccess.UpdatePeerRegistrationRequest updatePeerRegistrationRequest);
        
        // CODEGEN: Generating message contract since the wrapper name (DeletePeerRegistrationRequest) of message DeletePeerRegistrationRequest does not match the default value (DeletePeerRegistration)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRegistrar/DeletePeerRegistration", ReplyAction="http://tempuri.org/IRegistrar/DeletePeerRegistrationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Registrar.Contracts.RegistrarFault), Action="http://tempuri.org/IRegistrar/DeletePeerRegistrationRegistrarFaultFault", Name="RegistrarFault", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Registrar.Contracts")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.DeletePeerRegistrationResponse DeletePeerRegistration(AlraVia.Orca.P2PDelivery.ClientDataAccess.DeletePeerRegistrationRequest deletePeerRegistrationRequest);
        
        // CODEGEN: Generating message contract since the wrapper name (VerifyPstnNumberRequest) of message VerifyPstnNumberRequest does not match the default value (VerifyPstnNumber)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRegistrar/VerifyPstnNumber", ReplyAction="http://tempuri.org/IRegistrar/VerifyPstnNumberResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Registrar.Contracts.RegistrarFault), Action="http://tempuri.org/IRegistrar/VerifyPstnNumberRegistrarFaultFault", Name="RegistrarFault", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Registrar.Contracts")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.VerifyPstnNumberResponse VerifyPstnNumber(AlraVia.Orca.P2PDelivery.ClientDataAccess.VerifyPstnNumberRequest verifyPstnNumberRequest);
        
        // CODEGEN: Generating message contract since the wrapper name (UpdatePstnNumberStatusRequest) of message UpdatePstnNumberStatusRequest does not match the default value (UpdatePstnNumberStatus)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRegistrar/UpdatePstnNumberStatus", ReplyAction="http://tempuri.org/IRegistrar/UpdatePstnNumberStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Registrar.Contracts.RegistrarFault), Action="http://tempuri.org/IRegistrar/UpdatePstnNumberStatusRegistrarFaultFault", Name="RegistrarFault", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Registrar.Contracts")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.UpdatePstnNumberStatusResponse UpdatePstnNumberStatus(AlraVia.Orca.P2PDelivery.ClientDataAccess.UpdatePstnNumberStatusRequest updatePstnNumberStatusRequest);
        
        // CODEGEN: Generating message contract since the wrapper name (GetFaxSystemsByUserRequest) of message GetFaxSystemsByUserRequest does not match the default value (GetFaxSystemsByUser)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRegistrar/GetFaxSystemsByUser", ReplyAction="http://tempuri.org/IRegistrar/GetFaxSystemsByUserResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Registrar.Contracts.RegistrarFault), Action="http://tempuri.org/IRegistrar/GetFaxSystemsByUserRegistrarFaultFault", Name="RegistrarFault", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Registrar.Contracts")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.GetFaxSystemsByUserResponse GetFaxSystemsByUser(AlraVia.Orca.P2PDelivery.ClientDataAccess.GetFaxSystemsByUserRequest getFaxSystemsByUserRequest);
        
        // CODEGEN: Generating message contract since the wrapper name (GetFaxNumbersByFaxSystemWithPagingRequest) of message GetFaxNumbersByFaxSystemWithPagingRequest does not match the default value (GetFaxNumbersByFaxSystemIdWithPaging)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRegistrar/GetFaxNumbersByFaxSystemIdWithPaging", ReplyAction="http://tempuri.org/IRegistrar/GetFaxNumbersByFaxSystemIdWithPagingResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Registrar.Contracts.RegistrarFault), Action="http://tempuri.org/IRegistrar/GetFaxNumbersByFaxSystemIdWithPagingRegistrarFaultFault", Name="RegistrarFault", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Registrar.Contracts")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.GetFaxNumbersByFaxSystemWithPagingResponse GetFaxNumbersByFaxSystemIdWithPaging(AlraVia.Orca.P2PDelivery.ClientDataAccess.GetFaxNumbersByFaxSystemWithPagingRequest getFaxNumbersByFaxSystemWithPagingRequest);
        
        // CODEGEN: Generating message contract since the wrapper name (GetReceiverDetailsRequest) of message GetReceiverDetailsRequest does not match the default value (GetReceiverDetails)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRegistrar/GetReceiverDetails", ReplyAction="http://tempuri.org/IRegistrar/GetReceiverDetailsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Registrar.Contracts.RegistrarFault), Action="http://tempuri.org/IRegistrar/GetReceiverDetailsRegistrarFaultFault", Name="RegistrarFault", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Registrar.Contracts")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar.GetReceiverDetailsResponse GetReceiverDetails(AlraVia.Orca.P2PDelivery.ClientDataAccess.GetReceiverDetailsRequest getReceiverDetailsRequest);
        
        // CODEGEN: Generating message contract since the wrapper name (GetFaxNumbersForNewSyncRequest) of message GetFaxNumbersForNewSyncRequest does not match the default value (GetFaxNumbersForNewSync)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRegistrar/GetFaxNumbersForNewSync", ReplyAction="http://tempuri.org/IRegistrar/GetFaxNumbersForNewSyncResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Registrar.Contracts.RegistrarFault), Action="http://tempuri.org/IRegistrar/GetFaxNumbersForNewSyncRegistrarFaultFault", Name="RegistrarFault", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Registrar.Contracts")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.GetFaxNumbersForNewSyncResponse GetFaxNumbersForNewSync(AlraVia.Orca.P2PDelivery.ClientDataAccess.GetFaxNumbersForNewSyncRequest getFaxNumbersForNewSyncRequest);
        
        // CODEGEN: Generating message contract since the wrapper name (ValidateFaxSystemUrlRequest) of message ValidateFaxSystemUrlRequest does not match the default value (ValidateFaxSystemUrl)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRegistrar/ValidateFaxSystemUrl", ReplyAction="http://tempuri.org/IRegistrar/ValidateFaxSystemUrlResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Registrar.Contracts.RegistrarFault), Action="http://tempuri.org/IRegistrar/ValidateFaxSystemUrlRegistrarFaultFault", Name="RegistrarFault", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Registrar.Contracts")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.ValidateFaxSystemUrlResponse ValidateFaxSystemUrl(AlraVia.Orca.P2PDelivery.ClientDataAccess.ValidateFaxSystemUrlRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (GetFaxSystemByFaxSystemIdRequest) of message GetFaxSystemByFaxSystemIdRequest does not match the default value (GetFaxSystemByFaxSystemId)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRegistrar/GetFaxSystemByFaxSystemId", ReplyAction="http://tempuri.org/IRegistrar/GetFaxSystemByFaxSystemIdResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Registrar.Contracts.RegistrarFault), Action="http://tempuri.org/IRegistrar/GetFaxSystemByFaxSystemIdRegistrarFaultFault", Name="RegistrarFault", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Registrar.Contracts")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.GetFaxSystemByFaxSystemIdResponse GetFaxSystemByFaxSystemId(AlraVia.Orca.P2PDelivery.ClientDataAccess.GetFaxSystemByFaxSystemIdRequest getFaxSystemByFaxSystemIdRequest);
        
        // CODEGEN: Generating message contract since the wrapper name (ExecuteRequest) of message ExecuteRequest does not match the default value (Execute)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRegistrar/Execute", ReplyAction="http://tempuri.org/IRegistrar/ExecuteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AlraVia.Orca.P2PDelivery.Common.Validation.ParamaterValidationException), Action="http://tempuri.org/IRegistrar/ExecuteParamaterValidationExceptionFault", Name="ParamaterValidationException", Namespace="http://schemas.datacontract.org/2004/07/AlraVia.Orca.P2PDelivery.Common.Validation")]
        AlraVia.Orca.P2PDelivery.ClientDataAccess.ExecuteResponse Execute(AlraVia.Orca.P2PDelivery.ClientDataAccess.ExecuteRequest executeRequest);
    }
}
