namespace com.selvenex.services.mppa.api.MPPAServer
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="PaymentModel", Namespace="http://schemas.datacontract.org/2004/07/com.selvenex.services.mppa.core.WCFServices" +
        "")]
    public class PaymentModel : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CurrencyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal MaxAmountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PaymentMethodIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime PaymentTimeStampField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PaymentTokenField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Currency {
            get {
                return this.CurrencyField;
            }
            set {
                if ((object.ReferenceEquals(this.CurrencyField, value) != true)) {
                    this.CurrencyField = value;
                    this.RaisePropertyChanged("Currency");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal MaxAmount {
            get {
                return this.MaxAmountField;
            }
            set {
                if ((this.MaxAmountField.Equals(value) != true)) {
                    this.MaxAmountField = value;
                    this.RaisePropertyChanged("MaxAmount");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PaymentMethodID {
            get {
                return this.PaymentMethodIDField;
            }
            set {
                if ((object.ReferenceEquals(this.PaymentMethodIDField, value) != true)) {
                    this.PaymentMethodIDField = value;
                    this.RaisePropertyChanged("PaymentMethodID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime PaymentTimeStamp {
            get {
                return this.PaymentTimeStampField;
            }
            set {
                if ((this.PaymentTimeStampField.Equals(value) != true)) {
                    this.PaymentTimeStampField = value;
                    this.RaisePropertyChanged("PaymentTimeStamp");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PaymentToken {
            get {
                return this.PaymentTokenField;
            }
            set {
                if ((object.ReferenceEquals(this.PaymentTokenField, value) != true)) {
                    this.PaymentTokenField = value;
                    this.RaisePropertyChanged("PaymentToken");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AllowedProducts", Namespace="http://schemas.datacontract.org/2004/07/com.selvenex.services.mppa.core.WCFServices" +
        "")]
    public class AllowedProducts : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AdditionalProductCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AdditionalProductTextField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProductCodeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AdditionalProductCode {
            get {
                return this.AdditionalProductCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.AdditionalProductCodeField, value) != true)) {
                    this.AdditionalProductCodeField = value;
                    this.RaisePropertyChanged("AdditionalProductCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AdditionalProductText {
            get {
                return this.AdditionalProductTextField;
            }
            set {
                if ((object.ReferenceEquals(this.AdditionalProductTextField, value) != true)) {
                    this.AdditionalProductTextField = value;
                    this.RaisePropertyChanged("AdditionalProductText");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductCode {
            get {
                return this.ProductCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductCodeField, value) != true)) {
                    this.ProductCodeField = value;
                    this.RaisePropertyChanged("ProductCode");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConnectionResponse", Namespace="http://schemas.datacontract.org/2004/07/BusinessLayer.Models")]
    public class ConnectionResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ResponseEnum StatusField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Code {
            get {
                return this.CodeField;
            }
            set {
                if ((object.ReferenceEquals(this.CodeField, value) != true)) {
                    this.CodeField = value;
                    this.RaisePropertyChanged("Code");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                if ((object.ReferenceEquals(this.MessageField, value) != true)) {
                    this.MessageField = value;
                    this.RaisePropertyChanged("Message");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ResponseEnum Status {
            get {
                return this.StatusField;
            }
            set {
                if ((this.StatusField.Equals(value) != true)) {
                    this.StatusField = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    // The called FooAsync operations run their sync form: Mono's WCF client returns no value from a Task-based operation.
    public class MPPAServicesClient : System.ServiceModel.ClientBase<com.selvenex.services.mppa.api.MPPAServer.IMPPAServices>, com.selvenex.services.mppa.api.MPPAServer.IMPPAServices {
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
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus ReservePump(string userGuid, string cardAcceptorID, string workstationID, int pumpID, string preAuthAmount, string cewTransactionID, string cewVehicleID, string cewFuelType) {
            return base.Channel.ReservePump(userGuid, cardAcceptorID, workstationID, pumpID, preAuthAmount, cewTransactionID, cewVehicleID, cewFuelType);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> ReservePumpAsync(string userGuid, string cardAcceptorID, string workstationID, int pumpID, string preAuthAmount, string cewTransactionID, string cewVehicleID, string cewFuelType) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.ReservePump(userGuid, cardAcceptorID, workstationID, pumpID, preAuthAmount, cewTransactionID, cewVehicleID, cewFuelType));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus ReservePumpAcq(string cardAcceptorID, string workstationID, int pumpID, string Correlation_ID, string ThirdParty) {
            return base.Channel.ReservePumpAcq(cardAcceptorID, workstationID, pumpID, Correlation_ID, ThirdParty);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> ReservePumpAcqAsync(string cardAcceptorID, string workstationID, int pumpID, string Correlation_ID, string ThirdParty) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.ReservePumpAcq(cardAcceptorID, workstationID, pumpID, Correlation_ID, ThirdParty));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AuthorizCard(string userGuid, string PIN, int mileage, string productGuid) {
            return base.Channel.AuthorizCard(userGuid, PIN, mileage, productGuid);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AuthorizCardAsync(string userGuid, string PIN, int mileage, string productGuid) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.AuthorizCard(userGuid, PIN, mileage, productGuid));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AuthorizCardAcq(string cardAcceptorID, string workstationID, int pumpID, string PIN, int mileage, string ThirdParty, string TransactionGuid, PaymentModel payment, AllowedProducts[] allowedProducts, string correlationId) {
            return base.Channel.AuthorizCardAcq(cardAcceptorID, workstationID, pumpID, PIN, mileage, ThirdParty, TransactionGuid, payment, allowedProducts, correlationId);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AuthorizCardAcqAsync(string cardAcceptorID, string workstationID, int pumpID, string PIN, int mileage, string ThirdParty, string TransactionGuid, PaymentModel payment, AllowedProducts[] allowedProducts, string correlationId) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.AuthorizCardAcq(cardAcceptorID, workstationID, pumpID, PIN, mileage, ThirdParty, TransactionGuid, payment, allowedProducts, correlationId));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AuthorizeMileageCard(string userID) {
            return base.Channel.AuthorizeMileageCard(userID);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AuthorizeMileageCardAsync(string userID) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.AuthorizeMileageCard(userID));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AbortTransaction(string userID, string cardAcceptorID, string workstationID, int pumpID) {
            return base.Channel.AbortTransaction(userID, cardAcceptorID, workstationID, pumpID);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AbortTransactionAsync(string userID, string cardAcceptorID, string workstationID, int pumpID) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.AbortTransaction(userID, cardAcceptorID, workstationID, pumpID));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AbortTransactionAcq(string cardAcceptorID, string workstationID, int pumpID, string TransactionGuid, string thirdParty) {
            return base.Channel.AbortTransactionAcq(cardAcceptorID, workstationID, pumpID, TransactionGuid, thirdParty);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AbortTransactionAcqAsync(string cardAcceptorID, string workstationID, int pumpID, string TransactionGuid, string thirdParty) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.AbortTransactionAcq(cardAcceptorID, workstationID, pumpID, TransactionGuid, thirdParty));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus RenewCertificate() {
            return base.Channel.RenewCertificate();
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> RenewCertificateAsync() {
            return base.Channel.RenewCertificateAsync();
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.GetCertificateResponse GetCertificateInfo() {
            return base.Channel.GetCertificateInfo();
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.GetCertificateResponse> GetCertificateInfoAsync() {
            return base.Channel.GetCertificateInfoAsync();
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.IndoorResponseStatus ReserveIndoor(string userID, string cardAcceptorID, string stationGuid, string thirdParty) {
            return base.Channel.ReserveIndoor(userID, cardAcceptorID, stationGuid, thirdParty);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.IndoorResponseStatus> ReserveIndoorAsync(string userID, string cardAcceptorID, string stationGuid, string thirdParty) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.ReserveIndoor(userID, cardAcceptorID, stationGuid, thirdParty));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AuthorizeIndoor(string userID, string PIN, int mileage) {
            return base.Channel.AuthorizeIndoor(userID, PIN, mileage);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AuthorizeIndoorAsync(string userID, string PIN, int mileage) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.AuthorizeIndoor(userID, PIN, mileage));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AuthorizeIndoorThirdParty(string CardAcceptorId, string MobileApplicationId, string TransactionGuid) {
            return base.Channel.AuthorizeIndoorThirdParty(CardAcceptorId, MobileApplicationId, TransactionGuid);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AuthorizeIndoorThirdPartyAsync(string CardAcceptorId, string MobileApplicationId, string TransactionGuid) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.AuthorizeIndoorThirdParty(CardAcceptorId, MobileApplicationId, TransactionGuid));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AcquirePump(string popID, int pumpID, string Correlation_ID) {
            return base.Channel.AcquirePump(popID, pumpID, Correlation_ID);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AcquirePumpAsync(string popID, int pumpID, string Correlation_ID) {
            return base.Channel.AcquirePumpAsync(popID, pumpID, Correlation_ID);
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus PetroPointAuth(string CardAcceptorId, string workstationId, System.Guid cardGuid) {
            return base.Channel.PetroPointAuth(CardAcceptorId, workstationId, cardGuid);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> PetroPointAuthAsync(string CardAcceptorId, string workstationId, System.Guid cardGuid) {
            return base.Channel.PetroPointAuthAsync(CardAcceptorId, workstationId, cardGuid);
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus StartVeltatroSession(string TSNumber, string AuthToken, string userId, int pumpNumber, string preAuthAmount) {
            return base.Channel.StartVeltatroSession(TSNumber, AuthToken, userId, pumpNumber, preAuthAmount);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> StartVeltatroSessionAsync(string TSNumber, string AuthToken, string userId, int pumpNumber, string preAuthAmount) {
            return base.Channel.StartVeltatroSessionAsync(TSNumber, AuthToken, userId, pumpNumber, preAuthAmount);
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus StartVeltatroSessionForThirdParty(string TSNumber, string AuthToken, int PumpNumber, string ThirdParty) {
            return base.Channel.StartVeltatroSessionForThirdParty(TSNumber, AuthToken, PumpNumber, ThirdParty);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> StartVeltatroSessionForThirdPartyAsync(string TSNumber, string AuthToken, int PumpNumber, string ThirdParty) {
            return base.Channel.StartVeltatroSessionForThirdPartyAsync(TSNumber, AuthToken, PumpNumber, ThirdParty);
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus SendVeltatroPayment(int PumpNo, string userId, string PIN) {
            return base.Channel.SendVeltatroPayment(PumpNo, userId, PIN);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> SendVeltatroPaymentAsync(int PumpNo, string userId, string PIN) {
            return base.Channel.SendVeltatroPaymentAsync(PumpNo, userId, PIN);
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus SendVeltatroPaymentForThirdParty(int PumpNo, string TSNumber, string ThirdParty) {
            return base.Channel.SendVeltatroPaymentForThirdParty(PumpNo, TSNumber, ThirdParty);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> SendVeltatroPaymentForThirdPartyAsync(int PumpNo, string TSNumber, string ThirdParty) {
            return base.Channel.SendVeltatroPaymentForThirdPartyAsync(PumpNo, TSNumber, ThirdParty);
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AliasDelete(System.Guid UserId, string CardAlias) {
            return base.Channel.AliasDelete(UserId, CardAlias);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AliasDeleteAsync(System.Guid UserId, string CardAlias) {
            return base.Channel.AliasDeleteAsync(UserId, CardAlias);
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.AliasInsertResponseStatus AliasInsert(string UserId) {
            return base.Channel.AliasInsert(UserId);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.AliasInsertResponseStatus> AliasInsertAsync(string UserId) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.AliasInsert(UserId));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AliasAssertInsert(string UserId, string Token, bool isDefault) {
            return base.Channel.AliasAssertInsert(UserId, Token, isDefault);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AliasAssertInsertAsync(string UserId, string Token, bool isDefault) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.AliasAssertInsert(UserId, Token, isDefault));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AliasUpdate(string UserId, string AliasId, int ExpMonth, int ExpYear) {
            return base.Channel.AliasUpdate(UserId, AliasId, ExpMonth, ExpYear);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AliasUpdateAsync(string UserId, string AliasId, int ExpMonth, int ExpYear) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.AliasUpdate(UserId, AliasId, ExpMonth, ExpYear));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AboveSiteAuth(string userID, string PIN, int mileage, string ProductGuid) {
            return base.Channel.AboveSiteAuth(userID, PIN, mileage, ProductGuid);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AboveSiteAuthAsync(string userID, string PIN, int mileage, string ProductGuid) {
            return base.Channel.AboveSiteAuthAsync(userID, PIN, mileage, ProductGuid);
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus AboveSiteAuthIndoor(string userID, string PIN, int mileage) {
            return base.Channel.AboveSiteAuthIndoor(userID, PIN, mileage);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> AboveSiteAuthIndoorAsync(string userID, string PIN, int mileage) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.AboveSiteAuthIndoor(userID, PIN, mileage));
        }
        
        public com.selvenex.services.mppa.api.MPPAServer.ConnectionResponse ConnectToHost(System.Guid HostGuid, string track, string amount) {
            return base.Channel.ConnectToHost(HostGuid, track, amount);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.api.MPPAServer.ConnectionResponse> ConnectToHostAsync(System.Guid HostGuid, string track, string amount) {
            return base.Channel.ConnectToHostAsync(HostGuid, track, amount);
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus StartCarEWalletTransaction(string provider_id, string ppoi_id, string vehicle_id, string pump_nr) {
            return base.Channel.StartCarEWalletTransaction(provider_id, ppoi_id, vehicle_id, pump_nr);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> StartCarEWalletTransactionAsync(string provider_id, string ppoi_id, string vehicle_id, string pump_nr) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.StartCarEWalletTransaction(provider_id, ppoi_id, vehicle_id, pump_nr));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus CarEWalletAuthCard(string userId) {
            return base.Channel.CarEWalletAuthCard(userId);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> CarEWalletAuthCardAsync(string userId) {
            return base.Channel.CarEWalletAuthCardAsync(userId);
        }
        
        public void ExportStations(System.Guid mandatorGuid) {
            base.Channel.ExportStations(mandatorGuid);
        }
        
        public System.Threading.Tasks.Task ExportStationsAsync(System.Guid mandatorGuid) {
            return base.Channel.ExportStationsAsync(mandatorGuid);
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus CeWAuthorizCard(string userID) {
            return base.Channel.CeWAuthorizCard(userID);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> CeWAuthorizCardAsync(string userID) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.CeWAuthorizCard(userID));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus CeWWaitingToStartAuthorization(string userID) {
            return base.Channel.CeWWaitingToStartAuthorization(userID);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> CeWWaitingToStartAuthorizationAsync(string userID) {
            return base.Channel.CeWWaitingToStartAuthorizationAsync(userID);
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus CeWAbortTransactionMobile(string userID) {
            return base.Channel.CeWAbortTransactionMobile(userID);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> CeWAbortTransactionMobileAsync(string userID) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.CeWAbortTransactionMobile(userID));
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus EnrollCashRegister(string MerchantId, string CashRegisterId) {
            return base.Channel.EnrollCashRegister(MerchantId, CashRegisterId);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> EnrollCashRegisterAsync(string MerchantId, string CashRegisterId) {
            return base.Channel.EnrollCashRegisterAsync(MerchantId, CashRegisterId);
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus StratOrder(string MerchantId, string CashRegisterId, decimal Amount, string PairingUuid, System.Guid TransationGuid, string OrderURL) {
            return base.Channel.StratOrder(MerchantId, CashRegisterId, Amount, PairingUuid, TransationGuid, OrderURL);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> StratOrderAsync(string MerchantId, string CashRegisterId, decimal Amount, string PairingUuid, System.Guid TransationGuid, string OrderURL) {
            return base.Channel.StratOrderAsync(MerchantId, CashRegisterId, Amount, PairingUuid, TransationGuid, OrderURL);
        }
        
        public com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus RequestCheckin(string MerchantId, string CashRegisterId, string CustomerRelationId, string LoyaltyProgram, string LoyaltyReference, string LoyaltyExtendedReference) {
            return base.Channel.RequestCheckin(MerchantId, CashRegisterId, CustomerRelationId, LoyaltyProgram, LoyaltyReference, LoyaltyExtendedReference);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.MPPAServer.ResponseStatus> RequestCheckinAsync(string MerchantId, string CashRegisterId, string CustomerRelationId, string LoyaltyProgram, string LoyaltyReference, string LoyaltyExtendedReference) {
            return base.Channel.RequestCheckinAsync(MerchantId, CashRegisterId, CustomerRelationId, LoyaltyProgram, LoyaltyReference, LoyaltyExtendedReference);
        }
    }
}
