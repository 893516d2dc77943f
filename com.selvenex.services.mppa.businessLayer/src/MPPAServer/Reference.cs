namespace com.selvenex.services.mppa.businessLayer.Models.MPPAServer {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MPPAServer.IMPPAServices")]
    public interface IMPPAServices {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReservePump", ReplyAction="http://tempuri.org/IMPPAServices/ReservePumpResponse")]
        ResponseStatus ReservePump(string userGuid, string cardAcceptorID, string workstationID, int pumpID, string AliasId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReservePump", ReplyAction="http://tempuri.org/IMPPAServices/ReservePumpResponse")]
        System.Threading.Tasks.Task<ResponseStatus> ReservePumpAsync(string userGuid, string cardAcceptorID, string workstationID, int pumpID, string AliasId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReservePumpAcq", ReplyAction="http://tempuri.org/IMPPAServices/ReservePumpAcqResponse")]
        ResponseStatus ReservePumpAcq(string cardAcceptorID, string workstationID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReservePumpAcq", ReplyAction="http://tempuri.org/IMPPAServices/ReservePumpAcqResponse")]
        System.Threading.Tasks.Task<ResponseStatus> ReservePumpAcqAsync(string cardAcceptorID, string workstationID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizCard", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizCardResponse")]
        ResponseStatus AuthorizCard(string userGuid, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizCard", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizCardResponse")]
        System.Threading.Tasks.Task<ResponseStatus> AuthorizCardAsync(string userGuid, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizCardAcq", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizCardAcqResponse")]
        ResponseStatus AuthorizCardAcq(string cardAcceptorID, string workstationID, int pumpID, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizCardAcq", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizCardAcqResponse")]
        System.Threading.Tasks.Task<ResponseStatus> AuthorizCardAcqAsync(string cardAcceptorID, string workstationID, int pumpID, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizeMileageCard", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizeMileageCardResponse")]
        ResponseStatus AuthorizeMileageCard(string userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizeMileageCard", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizeMileageCardResponse")]
        System.Threading.Tasks.Task<ResponseStatus> AuthorizeMileageCardAsync(string userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/UpdateCardImportFileWatchers", ReplyAction="http://tempuri.org/IMPPAServices/UpdateCardImportFileWatchersResponse")]
        bool UpdateCardImportFileWatchers();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/UpdateCardImportFileWatchers", ReplyAction="http://tempuri.org/IMPPAServices/UpdateCardImportFileWatchersResponse")]
        System.Threading.Tasks.Task<bool> UpdateCardImportFileWatchersAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/CheckIfOnline", ReplyAction="http://tempuri.org/IMPPAServices/CheckIfOnlineResponse")]
        bool CheckIfOnline();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/CheckIfOnline", ReplyAction="http://tempuri.org/IMPPAServices/CheckIfOnlineResponse")]
        System.Threading.Tasks.Task<bool> CheckIfOnlineAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AbortTransaction", ReplyAction="http://tempuri.org/IMPPAServices/AbortTransactionResponse")]
        ResponseStatus AbortTransaction(string userID, string cardAcceptorID, string workstationID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AbortTransaction", ReplyAction="http://tempuri.org/IMPPAServices/AbortTransactionResponse")]
        System.Threading.Tasks.Task<ResponseStatus> AbortTransactionAsync(string userID, string cardAcceptorID, string workstationID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AbortTransactionAcq", ReplyAction="http://tempuri.org/IMPPAServices/AbortTransactionAcqResponse")]
        ResponseStatus AbortTransactionAcq(string cardAcceptorID, string workstationID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AbortTransactionAcq", ReplyAction="http://tempuri.org/IMPPAServices/AbortTransactionAcqResponse")]
        System.Threading.Tasks.Task<ResponseStatus> AbortTransactionAcqAsync(string cardAcceptorID, string workstationID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/RenewCertificate", ReplyAction="http://tempuri.org/IMPPAServices/RenewCertificateResponse")]
        ResponseStatus RenewCertificate();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/RenewCertificate", ReplyAction="http://tempuri.org/IMPPAServices/RenewCertificateResponse")]
        System.Threading.Tasks.Task<ResponseStatus> RenewCertificateAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/GetCertificateInfo", ReplyAction="http://tempuri.org/IMPPAServices/GetCertificateInfoResponse")]
        GetCertificateResponse GetCertificateInfo();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/GetCertificateInfo", ReplyAction="http://tempuri.org/IMPPAServices/GetCertificateInfoResponse")]
        System.Threading.Tasks.Task<GetCertificateResponse> GetCertificateInfoAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReserveIndoor", ReplyAction="http://tempuri.org/IMPPAServices/ReserveIndoorResponse")]
        IndoorResponseStatus ReserveIndoor(string userID, string cardAcceptorID, string stationGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReserveIndoor", ReplyAction="http://tempuri.org/IMPPAServices/ReserveIndoorResponse")]
        System.Threading.Tasks.Task<IndoorResponseStatus> ReserveIndoorAsync(string userID, string cardAcceptorID, string stationGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizeIndoor", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizeIndoorResponse")]
        ResponseStatus AuthorizeIndoor(string userID, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizeIndoor", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizeIndoorResponse")]
        System.Threading.Tasks.Task<ResponseStatus> AuthorizeIndoorAsync(string userID, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AcquirePump", ReplyAction="http://tempuri.org/IMPPAServices/AcquirePumpResponse")]
        ResponseStatus AcquirePump(string popID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AcquirePump", ReplyAction="http://tempuri.org/IMPPAServices/AcquirePumpResponse")]
        System.Threading.Tasks.Task<ResponseStatus> AcquirePumpAsync(string popID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/PetroPointAuth", ReplyAction="http://tempuri.org/IMPPAServices/PetroPointAuthResponse")]
        ResponseStatus PetroPointAuth(string CardAcceptorId, string workstationId, System.Guid cardGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/PetroPointAuth", ReplyAction="http://tempuri.org/IMPPAServices/PetroPointAuthResponse")]
        System.Threading.Tasks.Task<ResponseStatus> PetroPointAuthAsync(string CardAcceptorId, string workstationId, System.Guid cardGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/StartVeltatroSession", ReplyAction="http://tempuri.org/IMPPAServices/StartVeltatroSessionResponse")]
        ResponseStatus StartVeltatroSession(string TSNumber, string AuthToken, string userId, int pumpNumber, string AliasId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/StartVeltatroSession", ReplyAction="http://tempuri.org/IMPPAServices/StartVeltatroSessionResponse")]
        System.Threading.Tasks.Task<ResponseStatus> StartVeltatroSessionAsync(string TSNumber, string AuthToken, string userId, int pumpNumber, string AliasId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/SendVeltatroPayment", ReplyAction="http://tempuri.org/IMPPAServices/SendVeltatroPaymentResponse")]
        ResponseStatus SendVeltatroPayment(int PumpNo, string userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/SendVeltatroPayment", ReplyAction="http://tempuri.org/IMPPAServices/SendVeltatroPaymentResponse")]
        System.Threading.Tasks.Task<ResponseStatus> SendVeltatroPaymentAsync(int PumpNo, string userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasDelete", ReplyAction="http://tempuri.org/IMPPAServices/AliasDeleteResponse")]
        ResponseStatus AliasDelete(System.Guid UserId, string CardAlias);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasDelete", ReplyAction="http://tempuri.org/IMPPAServices/AliasDeleteResponse")]
        System.Threading.Tasks.Task<ResponseStatus> AliasDeleteAsync(System.Guid UserId, string CardAlias);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasInsert", ReplyAction="http://tempuri.org/IMPPAServices/AliasInsertResponse")]
        AliasInsertResponseStatus AliasInsert(string UserId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasInsert", ReplyAction="http://tempuri.org/IMPPAServices/AliasInsertResponse")]
        System.Threading.Tasks.Task<AliasInsertResponseStatus> AliasInsertAsync(string UserId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasAssertInsert", ReplyAction="http://tempuri.org/IMPPAServices/AliasAssertInsertResponse")]
        ResponseStatus AliasAssertInsert(string UserId, string Token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasAssertInsert", ReplyAction="http://tempuri.org/IMPPAServices/AliasAssertInsertResponse")]
        System.Threading.Tasks.Task<ResponseStatus> AliasAssertInsertAsync(string UserId, string Token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasUpdate", ReplyAction="http://tempuri.org/IMPPAServices/AliasUpdateResponse")]
        ResponseStatus AliasUpdate(string UserId, string AliasId, int ExpMonth, int ExpYear);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasUpdate", ReplyAction="http://tempuri.org/IMPPAServices/AliasUpdateResponse")]
        System.Threading.Tasks.Task<ResponseStatus> AliasUpdateAsync(string UserId, string AliasId, int ExpMonth, int ExpYear);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseStatusEnum", Namespace="http://schemas.datacontract.org/2004/07/com.selvenex.services.mppa.core.SocketSe" +
        "rver.SmaPool")]
    public enum ResponseStatusEnum : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        failure = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        error = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        timeout = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        already_exists = 4,
    }
}
