namespace com.selvenex.services.mppa.api.MPPAServer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseEnum", Namespace="http://schemas.datacontract.org/2004/07/BusinessLayer.Models")]
    public enum ResponseEnum : int {
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MPPAServer.IMPPAServices")]
    public interface IMPPAServices {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReservePump", ReplyAction="http://tempuri.org/IMPPAServices/ReservePumpResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus ReservePump(string userGuid, string cardAcceptorID, string workstationID, int pumpID, string preAuthAmount, string cewTransactionID, string cewVehicleID, string cewFuelType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReservePump", ReplyAction="http://tempuri.org/IMPPAServices/ReservePumpResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> ReservePumpAsync(string userGuid, string cardAcceptorID, string workstationID, int pumpID, string preAuthAmount, string cewTransactionID, string cewVehicleID, string cewFuelType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReservePumpAcq", ReplyAction="http://tempuri.org/IMPPAServices/ReservePumpAcqResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus ReservePumpAcq(string cardAcceptorID, string workstationID, int pumpID, string Correlation_ID, string ThirdParty);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReservePumpAcq", ReplyAction="http://tempuri.org/IMPPAServices/ReservePumpAcqResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> ReservePumpAcqAsync(string cardAcceptorID, string workstationID, int pumpID, string Correlation_ID, string ThirdParty);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizCard", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizCardResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AuthorizCard(string userGuid, string PIN, int mileage, string productGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizCard", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizCardResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AuthorizCardAsync(string userGuid, string PIN, int mileage, string productGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizCardAcq", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizCardAcqResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AuthorizCardAcq(string cardAcceptorID, string workstationID, int pumpID, string PIN, int mileage, string ThirdParty, string TransactionGuid, PaymentModel payment, AllowedProducts[] allowedProducts, string correlationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizCardAcq", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizCardAcqResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AuthorizCardAcqAsync(string cardAcceptorID, string workstationID, int pumpID, string PIN, int mileage, string ThirdParty, string TransactionGuid, PaymentModel payment, AllowedProducts[] allowedProducts, string correlationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizeMileageCard", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizeMileageCardResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AuthorizeMileageCard(string userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizeMileageCard", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizeMileageCardResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AuthorizeMileageCardAsync(string userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AbortTransaction", ReplyAction="http://tempuri.org/IMPPAServices/AbortTransactionResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AbortTransaction(string userID, string cardAcceptorID, string workstationID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AbortTransaction", ReplyAction="http://tempuri.org/IMPPAServices/AbortTransactionResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AbortTransactionAsync(string userID, string cardAcceptorID, string workstationID, int pumpID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AbortTransactionAcq", ReplyAction="http://tempuri.org/IMPPAServices/AbortTransactionAcqResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AbortTransactionAcq(string cardAcceptorID, string workstationID, int pumpID, string TransactionGuid, string thirdParty);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AbortTransactionAcq", ReplyAction="http://tempuri.org/IMPPAServices/AbortTransactionAcqResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AbortTransactionAcqAsync(string cardAcceptorID, string workstationID, int pumpID, string TransactionGuid, string thirdParty);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/RenewCertificate", ReplyAction="http://tempuri.org/IMPPAServices/RenewCertificateResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus RenewCertificate();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/RenewCertificate", ReplyAction="http://tempuri.org/IMPPAServices/RenewCertificateResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> RenewCertificateAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/GetCertificateInfo", ReplyAction="http://tempuri.org/IMPPAServices/GetCertificateInfoResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.GetCertificateResponse GetCertificateInfo();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/GetCertificateInfo", ReplyAction="http://tempuri.org/IMPPAServices/GetCertificateInfoResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.GetCertificateResponse> GetCertificateInfoAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReserveIndoor", ReplyAction="http://tempuri.org/IMPPAServices/ReserveIndoorResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.IndoorResponseStatus ReserveIndoor(string userID, string cardAcceptorID, string stationGuid, string thirdParty);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ReserveIndoor", ReplyAction="http://tempuri.org/IMPPAServices/ReserveIndoorResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.IndoorResponseStatus> ReserveIndoorAsync(string userID, string cardAcceptorID, string stationGuid, string thirdParty);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizeIndoor", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizeIndoorResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AuthorizeIndoor(string userID, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizeIndoor", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizeIndoorResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AuthorizeIndoorAsync(string userID, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizeIndoorThirdParty", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizeIndoorThirdPartyResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AuthorizeIndoorThirdParty(string CardAcceptorId, string MobileApplicationId, string TransactionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AuthorizeIndoorThirdParty", ReplyAction="http://tempuri.org/IMPPAServices/AuthorizeIndoorThirdPartyResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AuthorizeIndoorThirdPartyAsync(string CardAcceptorId, string MobileApplicationId, string TransactionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AcquirePump", ReplyAction="http://tempuri.org/IMPPAServices/AcquirePumpResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AcquirePump(string popID, int pumpID, string Correlation_ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AcquirePump", ReplyAction="http://tempuri.org/IMPPAServices/AcquirePumpResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AcquirePumpAsync(string popID, int pumpID, string Correlation_ID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/PetroPointAuth", ReplyAction="http://tempuri.org/IMPPAServices/PetroPointAuthResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus PetroPointAuth(string CardAcceptorId, string workstationId, System.Guid cardGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/PetroPointAuth", ReplyAction="http://tempuri.org/IMPPAServices/PetroPointAuthResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> PetroPointAuthAsync(string CardAcceptorId, string workstationId, System.Guid cardGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/StartVeltatroSession", ReplyAction="http://tempuri.org/IMPPAServices/StartVeltatroSessionResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus StartVeltatroSession(string TSNumber, string AuthToken, string userId, int pumpNumber, string preAuthAmount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/StartVeltatroSession", ReplyAction="http://tempuri.org/IMPPAServices/StartVeltatroSessionResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> StartVeltatroSessionAsync(string TSNumber, string AuthToken, string userId, int pumpNumber, string preAuthAmount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/StartVeltatroSessionForThirdParty", ReplyAction="http://tempuri.org/IMPPAServices/StartVeltatroSessionForThirdPartyResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus StartVeltatroSessionForThirdParty(string TSNumber, string AuthToken, int PumpNumber, string ThirdParty);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/StartVeltatroSessionForThirdParty", ReplyAction="http://tempuri.org/IMPPAServices/StartVeltatroSessionForThirdPartyResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> StartVeltatroSessionForThirdPartyAsync(string TSNumber, string AuthToken, int PumpNumber, string ThirdParty);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/SendVeltatroPayment", ReplyAction="http://tempuri.org/IMPPAServices/SendVeltatroPaymentResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus SendVeltatroPayment(int PumpNo, string userId, string PIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/SendVeltatroPayment", ReplyAction="http://tempuri.org/IMPPAServices/SendVeltatroPaymentResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> SendVeltatroPaymentAsync(int PumpNo, string userId, string PIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/SendVeltatroPaymentForThirdParty", ReplyAction="http://tempuri.org/IMPPAServices/SendVeltatroPaymentForThirdPartyResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus SendVeltatroPaymentForThirdParty(int PumpNo, string TSNumber, string ThirdParty);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/SendVeltatroPaymentForThirdParty", ReplyAction="http://tempuri.org/IMPPAServices/SendVeltatroPaymentForThirdPartyResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> SendVeltatroPaymentForThirdPartyAsync(int PumpNo, string TSNumber, string ThirdParty);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasDelete", ReplyAction="http://tempuri.org/IMPPAServices/AliasDeleteResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AliasDelete(System.Guid UserId, string CardAlias);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasDelete", ReplyAction="http://tempuri.org/IMPPAServices/AliasDeleteResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AliasDeleteAsync(System.Guid UserId, string CardAlias);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasInsert", ReplyAction="http://tempuri.org/IMPPAServices/AliasInsertResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.AliasInsertResponseStatus AliasInsert(string UserId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasInsert", ReplyAction="http://tempuri.org/IMPPAServices/AliasInsertResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.AliasInsertResponseStatus> AliasInsertAsync(string UserId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasAssertInsert", ReplyAction="http://tempuri.org/IMPPAServices/AliasAssertInsertResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AliasAssertInsert(string UserId, string Token, bool isDefault);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasAssertInsert", ReplyAction="http://tempuri.org/IMPPAServices/AliasAssertInsertResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AliasAssertInsertAsync(string UserId, string Token, bool isDefault);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasUpdate", ReplyAction="http://tempuri.org/IMPPAServices/AliasUpdateResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AliasUpdate(string UserId, string AliasId, int ExpMonth, int ExpYear);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AliasUpdate", ReplyAction="http://tempuri.org/IMPPAServices/AliasUpdateResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AliasUpdateAsync(string UserId, string AliasId, int ExpMonth, int ExpYear);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AboveSiteAuth", ReplyAction="http://tempuri.org/IMPPAServices/AboveSiteAuthResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AboveSiteAuth(string userID, string PIN, int mileage, string ProductGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AboveSiteAuth", ReplyAction="http://tempuri.org/IMPPAServices/AboveSiteAuthResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AboveSiteAuthAsync(string userID, string PIN, int mileage, string ProductGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AboveSiteAuthIndoor", ReplyAction="http://tempuri.org/IMPPAServices/AboveSiteAuthIndoorResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AboveSiteAuthIndoor(string userID, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/AboveSiteAuthIndoor", ReplyAction="http://tempuri.org/IMPPAServices/AboveSiteAuthIndoorResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AboveSiteAuthIndoorAsync(string userID, string PIN, int mileage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ConnectToHost", ReplyAction="http://tempuri.org/IMPPAServices/ConnectToHostResponse")]
        ConnectionResponse ConnectToHost(System.Guid HostGuid, string track, string amount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ConnectToHost", ReplyAction="http://tempuri.org/IMPPAServices/ConnectToHostResponse")]
        System.Threading.Tasks.Task<ConnectionResponse> ConnectToHostAsync(System.Guid HostGuid, string track, string amount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/StartCarEWalletTransaction", ReplyAction="http://tempuri.org/IMPPAServices/StartCarEWalletTransactionResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus StartCarEWalletTransaction(string provider_id, string ppoi_id, string vehicle_id, string pump_nr);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/StartCarEWalletTransaction", ReplyAction="http://tempuri.org/IMPPAServices/StartCarEWalletTransactionResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> StartCarEWalletTransactionAsync(string provider_id, string ppoi_id, string vehicle_id, string pump_nr);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/CarEWalletAuthCard", ReplyAction="http://tempuri.org/IMPPAServices/CarEWalletAuthCardResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus CarEWalletAuthCard(string userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/CarEWalletAuthCard", ReplyAction="http://tempuri.org/IMPPAServices/CarEWalletAuthCardResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> CarEWalletAuthCardAsync(string userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ExportStations", ReplyAction="http://tempuri.org/IMPPAServices/ExportStationsResponse")]
        void ExportStations(System.Guid mandatorGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/ExportStations", ReplyAction="http://tempuri.org/IMPPAServices/ExportStationsResponse")]
        System.Threading.Tasks.Task ExportStationsAsync(System.Guid mandatorGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/CeWAuthorizCard", ReplyAction="http://tempuri.org/IMPPAServices/CeWAuthorizCardResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus CeWAuthorizCard(string userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/CeWAuthorizCard", ReplyAction="http://tempuri.org/IMPPAServices/CeWAuthorizCardResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> CeWAuthorizCardAsync(string userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/CeWWaitingToStartAuthorization", ReplyAction="http://tempuri.org/IMPPAServices/CeWWaitingToStartAuthorizationResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus CeWWaitingToStartAuthorization(string userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/CeWWaitingToStartAuthorization", ReplyAction="http://tempuri.org/IMPPAServices/CeWWaitingToStartAuthorizationResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> CeWWaitingToStartAuthorizationAsync(string userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/CeWAbortTransactionMobile", ReplyAction="http://tempuri.org/IMPPAServices/CeWAbortTransactionMobileResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus CeWAbortTransactionMobile(string userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/CeWAbortTransactionMobile", ReplyAction="http://tempuri.org/IMPPAServices/CeWAbortTransactionMobileResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> CeWAbortTransactionMobileAsync(string userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/EnrollCashRegister", ReplyAction="http://tempuri.org/IMPPAServices/EnrollCashRegisterResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus EnrollCashRegister(string MerchantId, string CashRegisterId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/EnrollCashRegister", ReplyAction="http://tempuri.org/IMPPAServices/EnrollCashRegisterResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> EnrollCashRegisterAsync(string MerchantId, string CashRegisterId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/StratOrder", ReplyAction="http://tempuri.org/IMPPAServices/StratOrderResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus StratOrder(string MerchantId, string CashRegisterId, decimal Amount, string PairingUuid, System.Guid TransationGuid, string OrderURL);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/StratOrder", ReplyAction="http://tempuri.org/IMPPAServices/StratOrderResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> StratOrderAsync(string MerchantId, string CashRegisterId, decimal Amount, string PairingUuid, System.Guid TransationGuid, string OrderURL);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/RequestCheckin", ReplyAction="http://tempuri.org/IMPPAServices/RequestCheckinResponse")]
        com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus RequestCheckin(string MerchantId, string CashRegisterId, string CustomerRelationId, string LoyaltyProgram, string LoyaltyReference, string LoyaltyExtendedReference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMPPAServices/RequestCheckin", ReplyAction="http://tempuri.org/IMPPAServices/RequestCheckinResponse")]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> RequestCheckinAsync(string MerchantId, string CashRegisterId, string CustomerRelationId, string LoyaltyProgram, string LoyaltyReference, string LoyaltyExtendedReference);
    }
}
