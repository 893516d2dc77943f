namespace com.selvenex.services.mppa.api.MPPAServer {
    using System;
    using com.selvenex.services.mppa.businessLayer.Models.MPPAServer;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class MPPAServicesClient : System.ServiceModel.ClientBase<IMPPAServices>, IMPPAServices {
        
        public MPPAServicesClient() {
        }
        
        public MPPAServicesClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MPPAServicesClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MPPAServicesClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MPPAServicesClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public ResponseStatus ReservePump(string userGuid, string cardAcceptorID, string workstationID, int pumpID, string preAuthAmount, string cewTransactionID, string cewVehicleID, string cewFuelType) {
            return base.Channel.ReservePump(userGuid, cardAcceptorID, workstationID, pumpID, preAuthAmount, cewTransactionID, cewVehicleID, cewFuelType);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> ReservePumpAsync(string userGuid, string cardAcceptorID, string workstationID, int pumpID, string preAuthAmount, string cewTransactionID, string cewVehicleID, string cewFuelType) {
            return base.Channel.ReservePumpAsync(userGuid, cardAcceptorID, workstationID, pumpID, preAuthAmount, cewTransactionID, cewVehicleID, cewFuelType);
        }
        
        public ResponseStatus ReservePumpAcq(string cardAcceptorID, string workstationID, int pumpID, string Correlation_ID, string ThirdParty) {
            return base.Channel.ReservePumpAcq(cardAcceptorID, workstationID, pumpID, Correlation_ID, ThirdParty);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> ReservePumpAcqAsync(string cardAcceptorID, string workstationID, int pumpID, string Correlation_ID, string ThirdParty) {
            return base.Channel.ReservePumpAcqAsync(cardAcceptorID, workstationID, pumpID, Correlation_ID, ThirdParty);
        }
        
        public ResponseStatus AuthorizCard(string userGuid, string PIN, int mileage, string productGuid) {
            return base.Channel.AuthorizCard(userGuid, PIN, mileage, productGuid);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AuthorizCardAsync(string userGuid, string PIN, int mileage, string productGuid) {
            return base.Channel.AuthorizCardAsync(userGuid, PIN, mileage, productGuid);
        }
        
        public ResponseStatus AuthorizCardAcq(string cardAcceptorID, string workstationID, int pumpID, string PIN, int mileage, string ThirdParty, string TransactionGuid, PaymentModel payment, AllowedProducts[] allowedProducts, string correlationId) {
            return base.Channel.AuthorizCardAcq(cardAcceptorID, workstationID, pumpID, PIN, mileage, ThirdParty, TransactionGuid, payment, allowedProducts, correlationId);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AuthorizCardAcqAsync(string cardAcceptorID, string workstationID, int pumpID, string PIN, int mileage, string ThirdParty, string TransactionGuid, PaymentModel payment, AllowedProducts[] allowedProducts, string correlationId) {
            return base.Channel.AuthorizCardAcqAsync(cardAcceptorID, workstationID, pumpID, PIN, mileage, ThirdParty, TransactionGuid, payment, allowedProducts, correlationId);
        }
        
        public ResponseStatus AuthorizeMileageCard(string userID) {
            return base.Channel.AuthorizeMileageCard(userID);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AuthorizeMileageCardAsync(string userID) {
            return base.Channel.AuthorizeMileageCardAsync(userID);
        }
        
        public ResponseStatus AbortTransaction(string userID, string cardAcceptorID, string workstationID, int pumpID) {
            return base.Channel.AbortTransaction(userID, cardAcceptorID, workstationID, pumpID);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AbortTransactionAsync(string userID, string cardAcceptorID, string workstationID, int pumpID) {
            return base.Channel.AbortTransactionAsync(userID, cardAcceptorID, workstationID, pumpID);
        }
        
        public ResponseStatus AbortTransactionAcq(string cardAcceptorID, string workstationID, int pumpID, string TransactionGuid, string thirdParty) {
            return base.Channel.AbortTransactionAcq(cardAcceptorID, workstationID, pumpID, TransactionGuid, thirdParty);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AbortTransactionAcqAsync(string cardAcceptorID, string workstationID, int pumpID, string TransactionGuid, string thirdParty) {
            return base.Channel.AbortTransactionAcqAsync(cardAcceptorID, workstationID, pumpID, TransactionGuid, thirdParty);
        }
        
        public ResponseStatus RenewCertificate() {
            return base.Channel.RenewCertificate();
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> RenewCertificateAsync() {
            return base.Channel.RenewCertificateAsync();
        }
        
        public GetCertificateResponse GetCertificateInfo() {
            return base.Channel.GetCertificateInfo();
        }
        
        public System.Threading.Tasks.Task<GetCertificateResponse> GetCertificateInfoAsync() {
            return base.Channel.GetCertificateInfoAsync();
        }
        
        public IndoorResponseStatus ReserveIndoor(string userID, string cardAcceptorID, string stationGuid, string thirdParty) {
            return base.Channel.ReserveIndoor(userID, cardAcceptorID, stationGuid, thirdParty);
        }
        
        public System.Threading.Tasks.Task<IndoorResponseStatus> ReserveIndoorAsync(string userID, string cardAcceptorID, string stationGuid, string thirdParty) {
            return base.Channel.ReserveIndoorAsync(userID, cardAcceptorID, stationGuid, thirdParty);
        }
        
        public ResponseStatus AuthorizeIndoor(string userID, string PIN, int mileage) {
            return base.Channel.AuthorizeIndoor(userID, PIN, mileage);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AuthorizeIndoorAsync(string userID, string PIN, int mileage) {
            return base.Channel.AuthorizeIndoorAsync(userID, PIN, mileage);
        }
        
        public ResponseStatus AuthorizeIndoorThirdParty(string CardAcceptorId, string MobileApplicationId, string TransactionGuid) {
            return base.Channel.AuthorizeIndoorThirdParty(CardAcceptorId, MobileApplicationId, TransactionGuid);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AuthorizeIndoorThirdPartyAsync(string CardAcceptorId, string MobileApplicationId, string TransactionGuid) {
            return base.Channel.AuthorizeIndoorThirdPartyAsync(CardAcceptorId, MobileApplicationId, TransactionGuid);
        }
        
        public ResponseStatus AcquirePump(string popID, int pumpID, string Correlation_ID) {
            return base.Channel.AcquirePump(popID, pumpID, Correlation_ID);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AcquirePumpAsync(string popID, int pumpID, string Correlation_ID) {
            return base.Channel.AcquirePumpAsync(popID, pumpID, Correlation_ID);
        }
        
        public ResponseStatus PetroPointAuth(string CardAcceptorId, string workstationId, System.Guid cardGuid) {
            return base.Channel.PetroPointAuth(CardAcceptorId, workstationId, cardGuid);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> PetroPointAuthAsync(string CardAcceptorId, string workstationId, System.Guid cardGuid) {
            return base.Channel.PetroPointAuthAsync(CardAcceptorId, workstationId, cardGuid);
        }
        
        public ResponseStatus StartVeltatroSession(string TSNumber, string AuthToken, string userId, int pumpNumber, string preAuthAmount) {
            return base.Channel.StartVeltatroSession(TSNumber, AuthToken, userId, pumpNumber, preAuthAmount);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> StartVeltatroSessionAsync(string TSNumber, string AuthToken, string userId, int pumpNumber, string preAuthAmount) {
            return base.Channel.StartVeltatroSessionAsync(TSNumber, AuthToken, userId, pumpNumber, preAuthAmount);
        }
        
        public ResponseStatus StartVeltatroSessionForThirdParty(string TSNumber, string AuthToken, int PumpNumber, string ThirdParty) {
            return base.Channel.StartVeltatroSessionForThirdParty(TSNumber, AuthToken, PumpNumber, ThirdParty);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> StartVeltatroSessionForThirdPartyAsync(string TSNumber, string AuthToken, int PumpNumber, string ThirdParty) {
            return base.Channel.StartVeltatroSessionForThirdPartyAsync(TSNumber, AuthToken, PumpNumber, ThirdParty);
        }
        
        public ResponseStatus SendVeltatroPayment(int PumpNo, string userId, string PIN) {
            return base.Channel.SendVeltatroPayment(PumpNo, userId, PIN);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> SendVeltatroPaymentAsync(int PumpNo, string userId, string PIN) {
            return base.Channel.SendVeltatroPaymentAsync(PumpNo, userId, PIN);
        }
        
        public ResponseStatus SendVeltatroPaymentForThirdParty(int PumpNo, string TSNumber, string ThirdParty) {
            return base.Channel.SendVeltatroPaymentForThirdParty(PumpNo, TSNumber, ThirdParty);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> SendVeltatroPaymentForThirdPartyAsync(int PumpNo, string TSNumber, string ThirdParty) {
            return base.Channel.SendVeltatroPaymentForThirdPartyAsync(PumpNo, TSNumber, ThirdParty);
        }
        
        public ResponseStatus AliasDelete(System.Guid UserId, string CardAlias) {
            return base.Channel.AliasDelete(UserId, CardAlias);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AliasDeleteAsync(System.Guid UserId, string CardAlias) {
            return base.Channel.AliasDeleteAsync(UserId, CardAlias);
        }
        
        public AliasInsertResponseStatus AliasInsert(string UserId) {
            return base.Channel.AliasInsert(UserId);
        }
        
        public System.Threading.Tasks.Task<AliasInsertResponseStatus> AliasInsertAsync(string UserId) {
            return base.Channel.AliasInsertAsync(UserId);
        }
        
        public ResponseStatus AliasAssertInsert(string UserId, string Token, bool isDefault) {
            return base.Channel.AliasAssertInsert(UserId, Token, isDefault);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AliasAssertInsertAsync(string UserId, string Token, bool isDefault) {
            return base.Channel.AliasAssertInsertAsync(UserId, Token, isDefault);
        }
        
        public ResponseStatus AliasUpdate(string UserId, string AliasId, int ExpMonth, int ExpYear) {
            return base.Channel.AliasUpdate(UserId, AliasId, ExpMonth, ExpYear);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AliasUpdateAsync(string UserId, string AliasId, int ExpMonth, int ExpYear) {
            return base.Channel.AliasUpdateAsync(UserId, AliasId, ExpMonth, ExpYear);
        }
        
        public ResponseStatus AboveSiteAuth(string userID, string PIN, int mileage, string ProductGuid) {
            return base.Channel.AboveSiteAuth(userID, PIN, mileage, ProductGuid);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AboveSiteAuthAsync(string userID, string PIN, int mileage, string ProductGuid) {
            return base.Channel.AboveSiteAuthAsync(userID, PIN, mileage, ProductGuid);
        }
        
        public ResponseStatus AboveSiteAuthIndoor(string userID, string PIN, int mileage) {
            return base.Channel.AboveSiteAuthIndoor(userID, PIN, mileage);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AboveSiteAuthIndoorAsync(string userID, string PIN, int mileage) {
            return base.Channel.AboveSiteAuthIndoorAsync(userID, PIN, mileage);
        }
        
        public ConnectionResponse ConnectToHost(System.Guid HostGuid, string track, string amount) {
            return base.Channel.ConnectToHost(HostGuid, track, amount);
        }
        
        public System.Threading.Tasks.Task<ConnectionResponse> ConnectToHostAsync(System.Guid HostGuid, string track, string amount) {
            return base.Channel.ConnectToHostAsync(HostGuid, track, amount);
        }
        
        public ResponseStatus StartCarEWalletTransaction(string provider_id, string ppoi_id, string vehicle_id, string pump_nr) {
            return base.Channel.StartCarEWalletTransaction(provider_id, ppoi_id, vehicle_id, pump_nr);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> StartCarEWalletTransactionAsync(string provider_id, string ppoi_id, string vehicle_id, string pump_nr) {
            return base.Channel.StartCarEWalletTransactionAsync(provider_id, ppoi_id, vehicle_id, pump_nr);
        }
        
        public ResponseStatus CarEWalletAuthCard(string userId) {
            return base.Channel.CarEWalletAuthCard(userId);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> CarEWalletAuthCardAsync(string userId) {
            return base.Channel.CarEWalletAuthCardAsync(userId);
        }
        
        public void ExportStations(System.Guid mandatorGuid) {
            base.Channel.ExportStations(mandatorGuid);
        }
        
        public System.Threading.Tasks.Task ExportStationsAsync(System.Guid mandatorGuid) {
            return base.Channel.ExportStationsAsync(mandatorGuid);
        }
        
        public ResponseStatus CeWAuthorizCard(string userID) {
            return base.Channel.CeWAuthorizCard(userID);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> CeWAuthorizCardAsync(string userID) {
            return base.Channel.CeWAuthorizCardAsync(userID);
        }
        
        public ResponseStatus CeWWaitingToStartAuthorization(string userID) {
            return base.Channel.CeWWaitingToStartAuthorization(userID);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> CeWWaitingToStartAuthorizationAsync(string userID) {
            return base.Channel.CeWWaitingToStartAuthorizationAsync(userID);
        }
        
        public ResponseStatus CeWAbortTransactionMobile(string userID) {
            return base.Channel.CeWAbortTransactionMobile(userID);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> CeWAbortTransactionMobileAsync(string userID) {
            return base.Channel.CeWAbortTransactionMobileAsync(userID);
        }
        
        public ResponseStatus EnrollCashRegister(string MerchantId, string CashRegisterId) {
            return base.Channel.EnrollCashRegister(MerchantId, CashRegisterId);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> EnrollCashRegisterAsync(string MerchantId, string CashRegisterId) {
            return base.Channel.EnrollCashRegisterAsync(MerchantId, CashRegisterId);
        }
        
        public ResponseStatus StratOrder(string MerchantId, string CashRegisterId, decimal Amount, string PairingUuid, System.Guid TransationGuid, string OrderURL) {
            return base.Channel.StratOrder(MerchantId, CashRegisterId, Amount, PairingUuid, TransationGuid, OrderURL);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> StratOrderAsync(string MerchantId, string CashRegisterId, decimal Amount, string PairingUuid, System.Guid TransationGuid, string OrderURL) {
            return base.Channel.StratOrderAsync(MerchantId, CashRegisterId, Amount, PairingUuid, TransationGuid, OrderURL);
        }
        
        public ResponseStatus RequestCheckin(string MerchantId, string CashRegisterId, string CustomerRelationId, string LoyaltyProgram, string LoyaltyReference, string LoyaltyExtendedReference) {
            return base.Channel.RequestCheckin(MerchantId, CashRegisterId, CustomerRelationId, LoyaltyProgram, LoyaltyReference, LoyaltyExtendedReference);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> RequestCheckinAsync(string MerchantId, string CashRegisterId, string CustomerRelationId, string LoyaltyProgram, string LoyaltyReference, string LoyaltyExtendedReference) {
            return base.Channel.RequestCheckinAsync(MerchantId, CashRegisterId, CustomerRelationId, LoyaltyProgram, LoyaltyReference, LoyaltyExtendedReference);
        }
    }
}
