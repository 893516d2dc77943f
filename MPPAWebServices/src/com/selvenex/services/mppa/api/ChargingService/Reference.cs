namespace com.selvenex.services.mppa.api.ChargingService {
    using System.Runtime.Serialization;
    using System.Threading.Tasks;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ChargingService.IMPPAChargingService")]
    public interface IMPPAChargingService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAChargingService/AuthorizeRemoteStart", ReplyAction="http://tempuri.org/IMPPAChargingService/AuthorizeRemoteStartResponse")]
        ResponseStatus AuthorizeRemoteStart(string userId, string stationGuid, string evseId, string evcoId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAChargingService/AuthorizeRemoteStart", ReplyAction="http://tempuri.org/IMPPAChargingService/AuthorizeRemoteStartResponse")]
        System.Threading.Tasks.Task<ResponseStatus> AuthorizeRemoteStartAsync(string userId, string stationGuid, string evseId, string evcoId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAChargingService/AuthorizeRemoteStop", ReplyAction="http://tempuri.org/IMPPAChargingService/AuthorizeRemoteStopResponse")]
        ResponseStatus AuthorizeRemoteStop(string userId, string stationGuid, string evseId, System.Nullable<System.Guid> transactionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAChargingService/AuthorizeRemoteStop", ReplyAction="http://tempuri.org/IMPPAChargingService/AuthorizeRemoteStopResponse")]
        System.Threading.Tasks.Task<ResponseStatus> AuthorizeRemoteStopAsync(string userId, string stationGuid, string evseId, System.Nullable<System.Guid> transactionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAChargingService/GetChargingDetails", ReplyAction="http://tempuri.org/IMPPAChargingService/GetChargingDetailsResponse")]
        ResponseStatus GetChargingDetails(System.Guid transactionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAChargingService/GetChargingDetails", ReplyAction="http://tempuri.org/IMPPAChargingService/GetChargingDetailsResponse")]
        System.Threading.Tasks.Task<ResponseStatus> GetChargingDetailsAsync(System.Guid transactionGuid);
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseStatusEnum", Namespace="http://schemas.datacontract.org/2004/07/MPPACharging.WCFService")]
    public enum ResponseStatusEnum {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        success,

        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        failure,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        error,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        timeout,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        already_exists,
    }
}
