#pragma warning disable 1591

namespace com.selvenex.services.mppa.businessLayer.Models.MPPAServer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MPPAServer.IMPPAServices")]
    public interface IMPPAServices {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReservePump", ReplyAction="http://tempuri.org/IMPPAServices/ReservePumpResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus ReservePump(string userGuid, string cardAcceptorID, string workstationID, int pumpID,string AliasId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReservePump", ReplyAction="http://tempuri.org/IMPPAServices/ReservePumpResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> ReservePumpAsync(string userGuid, string cardAcceptorID, string workstationID, int pumpID,string AliasId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReservePumpAcq", ReplyAction="http://tempuri.org/IMPPAServices/ReservePumpAcqResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus ReservePumpAcq(string cardAcceptorID, string workstationID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReservePumpAcq", ReplyAction="http://tempuri.org/IMPPAServices/ReservePumpAcqResponse")]
       System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> ReservePumpAcqAsync(string cardAcceptorID, string workstationID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizCard", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizCardResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AuthorizCard(string userGuid, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizCard", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizCardResponse")]
       System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AuthorizCardAsync(string userGuid, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizCardAcq", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizCardAcqResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AuthorizCardAcq(string cardAcceptorID, string workstationID, int pumpID, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizCardAcq", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizCardAcqResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AuthorizCardAcqAsync(string cardAcceptorID, string workstationID, int pumpID, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizeMileageCard", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizeMileageCardResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AuthorizeMileageCard(string userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizeMileageCard", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizeMileageCardResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AuthorizeMileageCardAsync(string userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/UpdateCardImportFileWatchers", ReplyAction="http://tempuri.org/IMPPAServices/UpdateCardImportFileWatchersResponse")]
        bool UpdateCardImportFileWatchers();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/UpdateCardImportFileWatchers", ReplyAction="http://tempuri.org/IMPPAServices/UpdateCardImportFileWatchersResponse")]
      System.Threading.Tasks.Task<bool> UpdateCardImportFileWatchersAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/CheckIfOnline", ReplyAction="http://tempuri.org/IMPPAServices/CheckIfOnlineResponse")]
        bool CheckIfOnline();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/CheckIfOnline", ReplyAction="http://tempuri.org/IMPPAServices/CheckIfOnlineResponse")]
        System.Threading.Tasks.Task<bool> CheckIfOnlineAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AbortTransaction", ReplyAction="http://tempuri.org/IMPPAServices/AbortTransactionResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AbortTransaction(string userID, string cardAcceptorID, string workstationID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AbortTransaction", ReplyAction="http://tempuri.org/IMPPAServices/AbortTransactionResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AbortTransactionAsync(string userID, string cardAcceptorID, string workstationID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AbortTransactionAcq", ReplyAction="http://tempuri.org/IMPPAServices/AbortTransactionAcqResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AbortTransactionAcq(string cardAcceptorID, string workstationID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AbortTransactionAcq", ReplyAction="http://tempuri.org/IMPPAServices/AbortTransactionAcqResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AbortTransactionAcqAsync(string cardAcceptorID, string workstationID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/RenewCertificate", ReplyAction="http://tempuri.org/IMPPAServices/RenewCertificateResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus RenewCertificate();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/RenewCertificate", ReplyAction="http://tempuri.org/IMPPAServices/RenewCertificateResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> RenewCertificateAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/GetCertificateInfo", ReplyAction="http://tempuri.org/IMPPAServices/GetCertificateInfoResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.GetCertificateResponse GetCertificateInfo();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/GetCertificateInfo", ReplyAction="http://tempuri.org/IMPPAServices/GetCertificateInfoResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.GetCertificateResponse> GetCertificateInfoAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReserveIndoor", ReplyAction="http://tempuri.org/IMPPAServices/ReserveIndoorResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.IndoorResponseStatus ReserveIndoor(string userID, string cardAcceptorID, string stationGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReserveIndoor", ReplyAction="http://tempuri.org/IMPPAServices/ReserveIndoorResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.IndoorResponseStatus> ReserveIndoorAsync(string userID, string cardAcceptorID, string stationGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizeIndoor", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizeIndoorResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AuthorizeIndoor(string userID, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizeIndoor", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizeIndoorResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AuthorizeIndoorAsync(string userID, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AcquirePump", ReplyAction="http://tempuri.org/IMPPAServices/AcquirePumpResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AcquirePump(string popID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AcquirePump", ReplyAction="http://tempuri.org/IMPPAServices/AcquirePumpResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AcquirePumpAsync(string popID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/PetroPointAuth", ReplyAction="http://tempuri.org/IMPPAServices/PetroPointAuthResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus PetroPointAuth(string CardAcceptorId, string workstationId, System.Guid cardGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/PetroPointAuth", ReplyAction="http://tempuri.org/IMPPAServices/PetroPointAuthResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> PetroPointAuthAsync(string CardAcceptorId, string workstationId, System.Guid cardGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/StartVeltatroSession", ReplyAction="http://tempuri.org/IMPPAServices/StartVeltatroSessionResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus StartVeltatroSession(string TSNumber, string AuthToken, string userId,int pumpNumber, string AliasId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/StartVeltatroSession", ReplyAction="http://tempuri.org/IMPPAServices/StartVeltatroSessionResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> StartVeltatroSessionAsync(string TSNumber, string AuthToken, string userId, int pumpNumber, string AliasId);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/SendVeltatroPayment", ReplyAction="http://tempuri.org/IMPPAServices/SendVeltatroPaymentResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus SendVeltatroPayment(int PumpNo, string userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/SendVeltatroPayment", ReplyAction="http://tempuri.org/IMPPAServices/SendVeltatroPaymentResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> SendVeltatroPaymentAsync(int PumpNo, string userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasDelete", ReplyAction="http://tempuri.org/IMPPAServices/AliasDeleteResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AliasDelete(System.Guid UserId, string CardAlias);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasDelete", ReplyAction="http://tempuri.org/IMPPAServices/AliasDeleteResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AliasDeleteAsync(System.Guid UserId, string CardAlias);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasInsert", ReplyAction="http://tempuri.org/IMPPAServices/AliasInsertResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.AliasInsertResponseStatus AliasInsert(string UserId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasInsert", ReplyAction="http://tempuri.org/IMPPAServices/AliasInsertResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.AliasInsertResponseStatus> AliasInsertAsync(string UserId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasAssertInsert", ReplyAction="http://tempuri.org/IMPPAServices/AliasAssertInsertResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AliasAssertInsert(string UserId, string Token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasAssertInsert", ReplyAction="http://tempuri.org/IMPPAServices/AliasAssertInsertResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AliasAssertInsertAsync(string UserId, string Token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasUpdate", ReplyAction="http://tempuri.org/IMPPAServices/AliasUpdateResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AliasUpdate(string UserId, string AliasId, int ExpMonth, int ExpYear);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasUpdate", ReplyAction="http://tempuri.org/IMPPAServices/AliasUpdateResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AliasUpdateAsync(string UserId, string AliasId, int ExpMonth, int ExpYear);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseStatusEnum", Namespace="http://schemas.datacontract.org/2004/07/com.selvenex.services.mppa.core.SocketS" +
        "erver.SmaPool")]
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

#pragma warning restore 1591
