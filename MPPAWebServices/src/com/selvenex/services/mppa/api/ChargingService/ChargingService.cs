namespace com.selvenex.services.mppa.api.ChargingService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseStatus", Namespace="http://schemas.datacontract.org/2004/07/MPPACharging.WCFService")]
    [System.SerializableAttribute()]
    public partial class ResponseStatus : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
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
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TransactionGuidField;
        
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TransactionGuid {
            get {
                return this.TransactionGuidField;
            }
            set {
                if ((object.ReferenceEquals(this.TransactionGuidField, value) != true)) {
                    this.TransactionGuidField = value;
                    this.RaisePropertyChanged("TransactionGuid");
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
    public partial class MPPAChargingServiceClient : System.ServiceModel.ClientBase<IMPPAChargingService>, IMPPAChargingService {
        
        public MPPAChargingServiceClient() {
        }
        
        public MPPAChargingServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MPPAChargingServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MPPAChargingServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MPPAChargingServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public ResponseStatus AuthorizeRemoteStart(string userId, string stationGuid, string evseId, string evcoId) {
            return base.Channel.AuthorizeRemoteStart(userId, stationGuid, evseId, evcoId);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AuthorizeRemoteStartAsync(string userId, string stationGuid, string evseId, string evcoId) {
            // Mono's WCF client returns no value from Task-based operations: run the sync one on the thread pool.
            return System.Threading.Tasks.Task.Run(() => base.Channel.AuthorizeRemoteStart(userId, stationGuid, evseId, evcoId));
        }
        
        public ResponseStatus AuthorizeRemoteStop(string userId, string stationGuid, string evseId, System.Nullable<System.Guid> transactionGuid) {
            return base.Channel.AuthorizeRemoteStop(userId, stationGuid, evseId, transactionGuid);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> AuthorizeRemoteStopAsync(string userId, string stationGuid, string evseId, System.Nullable<System.Guid> transactionGuid) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.AuthorizeRemoteStop(userId, stationGuid, evseId, transactionGuid));
        }
        
        public ResponseStatus GetChargingDetails(System.Guid transactionGuid) {
            return base.Channel.GetChargingDetails(transactionGuid);
        }
        
        public System.Threading.Tasks.Task<ResponseStatus> GetChargingDetailsAsync(System.Guid transactionGuid) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.GetChargingDetails(transactionGuid));
        }
    }
}
