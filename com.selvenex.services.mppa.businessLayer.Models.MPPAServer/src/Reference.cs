namespace com.selvenex.services.mppa.businessLayer.Models.MPPAServer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseStatus", Namespace="http://schemas.datacontract.org/2004/07/com.selvenex.services.mppa.core.WCFS" +
        "ervices")]
    public class ResponseStatus : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CodeField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RedirectUrlField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ResponseStatusEnum StatusField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TokenField;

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
        public string RedirectUrl {
            get {
                return this.RedirectUrlField;
            }
            set {
                if ((object.ReferenceEquals(this.RedirectUrlField, value) != true)) {
                    this.RedirectUrlField = value;
                    this.RaisePropertyChanged("RedirectUrl");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ResponseStatusEnum Status {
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Token {
            get {
                return this.TokenField;
            }
            set {
                if ((object.ReferenceEquals(this.TokenField, value) != true)) {
                    this.TokenField = value;
                    this.RaisePropertyChanged("Token");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseStatusEnum", Namespace="http://schemas.datacontract.org/2004/07/com.selvenex.services.mppa.core.WCFServices")]
    public enum ResponseStatusEnum : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ErrorUserOffline = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RedirectNeeded = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SessionIDError = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        success = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        failure = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Failed = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SUCCESS = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ERROR = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DUPLICATE = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OK = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        KO = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ok = 13,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetCertificateResponse", Namespace="http://schemas.datacontract.org/2004/07/com.selvenex.services.mppa.core.WCFS" +
        "ervices")]
    public class GetCertificateResponse : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CertificateNameField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CodeField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HashedThumbprintField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IssuerField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ResponseStatusEnum StatusField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SubjectField;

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
        public string CertificateName {
            get {
                return this.CertificateNameField;
            }
            set {
                if ((object.ReferenceEquals(this.CertificateNameField, value) != true)) {
                    this.CertificateNameField = value;
                    this.RaisePropertyChanged("CertificateName");
                }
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
        public string HashedThumbprint {
            get {
                return this.HashedThumbprintField;
            }
            set {
                if ((object.ReferenceEquals(this.HashedThumbprintField, value) != true)) {
                    this.HashedThumbprintField = value;
                    this.RaisePropertyChanged("HashedThumbprint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Issuer {
            get {
                return this.IssuerField;
            }
            set {
                if ((object.ReferenceEquals(this.IssuerField, value) != true)) {
                    this.IssuerField = value;
                    this.RaisePropertyChanged("Issuer");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ResponseStatusEnum Status {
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Subject {
            get {
                return this.SubjectField;
            }
            set {
                if ((object.ReferenceEquals(this.SubjectField, value) != true)) {
                    this.SubjectField = value;
                    this.RaisePropertyChanged("Subject");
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
    [System.Runtime.Serialization.DataContractAttribute(Name="IndoorResponseStatus", Namespace="http://schemas.datacontract.org/2004/07/com.selvenex.services.mppa.core.WCFS" +
        "ervices")]
    public class IndoorResponseStatus : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CodeField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ResponseStatusEnum StatusField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TransactionMatchCodeField;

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
        public ResponseStatusEnum Status {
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TransactionMatchCode {
            get {
                return this.TransactionMatchCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.TransactionMatchCodeField, value) != true)) {
                    this.TransactionMatchCodeField = value;
                    this.RaisePropertyChanged("TransactionMatchCode");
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
    [System.Runtime.Serialization.DataContractAttribute(Name="AliasInsertResponseStatus", Namespace="http://schemas.datacontract.org/2004/07/com.selvenex.services.mppa.businessLayer" +
        ".Models.SaferPay.SecureCardData")]
    public class AliasInsertResponseStatus : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MessageField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RedirectUrlField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SuccessField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TokenField;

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
        public string RedirectUrl {
            get {
                return this.RedirectUrlField;
            }
            set {
                if ((object.ReferenceEquals(this.RedirectUrlField, value) != true)) {
                    this.RedirectUrlField = value;
                    this.RaisePropertyChanged("RedirectUrl");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Success {
            get {
                return this.SuccessField;
            }
            set {
                if ((object.ReferenceEquals(this.SuccessField, value) != true)) {
                    this.SuccessField = value;
                    this.RaisePropertyChanged("Success");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Token {
            get {
                return this.TokenField;
            }
            set {
                if ((object.ReferenceEquals(this.TokenField, value) != true)) {
                    this.TokenField = value;
                    this.RaisePropertyChanged("Token");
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
}

namespace com.selvenex.services.mppa.businessLayer.Models.MPPAServer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute()]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IMPPAServicesChannel : IMPPAServices, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    // AliasDeleteAsync runs its sync form: Mono's WCF client returns no value from a Task-based operation.
    public class MPPAServicesClient : System.ServiceModel.ClientBase<IMPPAServices>, IMPPAServices {
        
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
        
        public ResponseStatus ReservePump(string userGuid, string cardAcceptorID, string workstationID, int pumpID, string AliasId) {
            return base.Channel.ReservePump(userGuid, cardAcceptorID, workstationID, pumpID, AliasId);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> ReservePumpAsync(string userGuid, string cardAcceptorID, string workstationID, int pumpID, string AliasId) {
            return base.Channel.ReservePumpAsync(userGuid, cardAcceptorID, workstationID, pumpID, AliasId);
        }
        
        public ResponseStatus ReservePumpAcq(string cardAcceptorID, string workstationID, int pumpID) {
            return base.Channel.ReservePumpAcq(cardAcceptorID, workstationID, pumpID);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> ReservePumpAcqAsync(string cardAcceptorID, string workstationID, int pumpID) {
            return base.Channel.ReservePumpAcqAsync(cardAcceptorID, workstationID, pumpID);
        }
        
        public ResponseStatus AuthorizCard(string userGuid, string PIN, int mileage) {
            return base.Channel.AuthorizCard(userGuid, PIN, mileage);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AuthorizCardAsync(string userGuid, string PIN, int mileage) {
            return base.Channel.AuthorizCardAsync(userGuid, PIN, mileage);
        }
        
        public ResponseStatus AuthorizCardAcq(string cardAcceptorID, string workstationID, int pumpID, string PIN, int mileage) {
            return base.Channel.AuthorizCardAcq(cardAcceptorID, workstationID, pumpID, PIN, mileage);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AuthorizCardAcqAsync(string cardAcceptorID, string workstationID, int pumpID, string PIN, int mileage) {
            return base.Channel.AuthorizCardAcqAsync(cardAcceptorID, workstationID, pumpID, PIN, mileage);
        }
        
        public ResponseStatus AuthorizeMileageCard(string userID) {
            return base.Channel.AuthorizeMileageCard(userID);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AuthorizeMileageCardAsync(string userID) {
            return base.Channel.AuthorizeMileageCardAsync(userID);
        }
        
        public bool UpdateCardImportFileWatchers() {
            return base.Channel.UpdateCardImportFileWatchers();
        }
        
        public System.Threading.Tasks.Task<bool> UpdateCardImportFileWatchersAsync() {
            return base.Channel.UpdateCardImportFileWatchersAsync();
        }
        
        public bool CheckIfOnline() {
            return base.Channel.CheckIfOnline();
        }
        
        public System.Threading.Tasks.Task<bool> CheckIfOnlineAsync() {
            return base.Channel.CheckIfOnlineAsync();
        }
        
        public ResponseStatus AbortTransaction(string userID, string cardAcceptorID, string workstationID, int pumpID) {
            return base.Channel.AbortTransaction(userID, cardAcceptorID, workstationID, pumpID);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AbortTransactionAsync(string userID, string cardAcceptorID, string workstationID, int pumpID) {
            return base.Channel.AbortTransactionAsync(userID, cardAcceptorID, workstationID, pumpID);
        }
        
        public ResponseStatus AbortTransactionAcq(string cardAcceptorID, string workstationID, int pumpID) {
            return base.Channel.AbortTransactionAcq(cardAcceptorID, workstationID, pumpID);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AbortTransactionAcqAsync(string cardAcceptorID, string workstationID, int pumpID) {
            return base.Channel.AbortTransactionAcqAsync(cardAcceptorID, workstationID, pumpID);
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
        
        public IndoorResponseStatus ReserveIndoor(string userID, string cardAcceptorID, string stationGuid) {
            return base.Channel.ReserveIndoor(userID, cardAcceptorID, stationGuid);
        }
        
        public System.Threading.Tasks.Task<IndoorResponseStatus> ReserveIndoorAsync(string userID, string cardAcceptorID, string stationGuid) {
            return base.Channel.ReserveIndoorAsync(userID, cardAcceptorID, stationGuid);
        }
        
        public ResponseStatus AuthorizeIndoor(string userID, string PIN, int mileage) {
            return base.Channel.AuthorizeIndoor(userID, PIN, mileage);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AuthorizeIndoorAsync(string userID, string PIN, int mileage) {
            return base.Channel.AuthorizeIndoorAsync(userID, PIN, mileage);
        }
        
        public ResponseStatus AcquirePump(string popID, int pumpID) {
            return base.Channel.AcquirePump(popID, pumpID);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AcquirePumpAsync(string popID, int pumpID) {
            return base.Channel.AcquirePumpAsync(popID, pumpID);
        }
        
        public ResponseStatus PetroPointAuth(string CardAcceptorId, string workstationId, System.Guid cardGuid) {
            return base.Channel.PetroPointAuth(CardAcceptorId, workstationId, cardGuid);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> PetroPointAuthAsync(string CardAcceptorId, string workstationId, System.Guid cardGuid) {
            return base.Channel.PetroPointAuthAsync(CardAcceptorId, workstationId, cardGuid);
        }
        
        public ResponseStatus StartVeltatroSession(string TSNumber, string AuthToken, string userId, int pumpNumber, string AliasId) {
            return base.Channel.StartVeltatroSession(TSNumber, AuthToken, userId, pumpNumber, AliasId);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> StartVeltatroSessionAsync(string TSNumber, string AuthToken, string userId, int pumpNumber, string AliasId) {
            return base.Channel.StartVeltatroSessionAsync(TSNumber, AuthToken, userId, pumpNumber, AliasId);
        }
        
        public ResponseStatus SendVeltatroPayment(int PumpNo, string userId) {
            return base.Channel.SendVeltatroPayment(PumpNo, userId);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> SendVeltatroPaymentAsync(int PumpNo, string userId) {
            return base.Channel.SendVeltatroPaymentAsync(PumpNo, userId);
        }
        
        public ResponseStatus AliasDelete(System.Guid UserId, string CardAlias) {
            return base.Channel.AliasDelete(UserId, CardAlias);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AliasDeleteAsync(System.Guid UserId, string CardAlias) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.AliasDelete(UserId, CardAlias));
        }
        
        public AliasInsertResponseStatus AliasInsert(string UserId) {
            return base.Channel.AliasInsert(UserId);
        }
        
        public System.Threading.Tasks.Task<AliasInsertResponseStatus> AliasInsertAsync(string UserId) {
            return base.Channel.AliasInsertAsync(UserId);
        }
        
        public ResponseStatus AliasAssertInsert(string UserId, string Token) {
            return base.Channel.AliasAssertInsert(UserId, Token);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AliasAssertInsertAsync(string UserId, string Token) {
            return base.Channel.AliasAssertInsertAsync(UserId, Token);
        }
        
        public ResponseStatus AliasUpdate(string UserId, string AliasId, int ExpMonth, int ExpYear) {
            return base.Channel.AliasUpdate(UserId, AliasId, ExpMonth, ExpYear);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AliasUpdateAsync(string UserId, string AliasId, int ExpMonth, int ExpYear) {
            return base.Channel.AliasUpdateAsync(UserId, AliasId, ExpMonth, ExpYear);
        }
    }
}
