namespace com.selvenex.services.mppa.core.FleetNetHandler {
    #region "VBNET/C# code to invoke a WCF service using an ""edited"" Service Reference"
    
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="FleetNetHandler.IFleetNetHandlerServices")]
    public interface IFleetNetHandlerServices {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/AuthRequestToHost", ReplyAction="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/AuthRequestToHostResponse")]
        AuthResponse AuthRequestToHost(string UserId, System.DateTime LocalTransactionDateTime, string PIN, int Requestattempts, bool repeatRequest, string zeroStan);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/AuthRequestToHost", ReplyAction="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/AuthRequestToHostResponse")]
        System.Threading.Tasks.Task<AuthResponse> AuthRequestToHostAsync(string UserId, System.DateTime LocalTransactionDateTime, string PIN, int Requestattempts, bool repeatRequest, string zeroStan);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/FinancialAdviceRequestToHost", ReplyAction="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/FinancialAdviceRequestToHostResponse")]
        FinancialAdviceResponse FinancialAdviceRequestToHost(string UserId, FinancialAdviceOPTModel financialAdviceModel, int Requestattempts, bool repeatRequest, string zeroSTAN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/FinancialAdviceRequestToHost", ReplyAction="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/FinancialAdviceRequestToHostResponse")]
        System.Threading.Tasks.Task<FinancialAdviceResponse> FinancialAdviceRequestToHostAsync(string UserId, FinancialAdviceOPTModel financialAdviceModel, int Requestattempts, bool repeatRequest, string zeroSTAN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/ReversallAdviceRequestToHost", ReplyAction="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/ReversallAdviceRequestToHostResponse")]
        AbortResponseStatus ReversallAdviceRequestToHost(string UserId, AbortModel abortModel, int Requestattempts, bool repeatRequest, string zeroSTAN, string reasonCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/ReversallAdviceRequestToHost", ReplyAction="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/ReversallAdviceRequestToHostResponse")]
        System.Threading.Tasks.Task<AbortResponseStatus> ReversallAdviceRequestToHostAsync(string UserId, AbortModel abortModel, int Requestattempts, bool repeatRequest, string zeroSTAN, string reasonCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/HostReconciliation", ReplyAction="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/HostReconciliationResponse")]
        void HostReconciliation();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/HostReconciliation", ReplyAction="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/HostReconciliationResponse")]
        System.Threading.Tasks.Task HostReconciliationAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/ConnectionTestToHost", ReplyAction="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/ConnectionTestToHostResponse")]
        ConnectionResponse ConnectionTestToHost(System.Guid HostGuid, string track, string amount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/ConnectionTestToHost", ReplyAction="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/ConnectionTestToHostResponse")]
        System.Threading.Tasks.Task<ConnectionResponse> ConnectionTestToHostAsync(System.Guid HostGuid, string track, string amount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/FinancialRequestToHost", ReplyAction="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/FinancialRequestToHostResponse")]
        FinancialResponse FinancialRequestToHost(string UserId, FinancialAdviceOPTModel financialAdviceModel, System.DateTime LocalTransactionDateTime, string PIN, int Requestattempts, bool repeatRequest, string zeroSTAN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/FinancialRequestToHost", ReplyAction="http://ebusiness.vendor.example/com.selvenex.services.mppa.core.FleetNetHandler/IFleetNetH" +
            "andlerServices/FinancialRequestToHostResponse")]
        System.Threading.Tasks.Task<FinancialResponse> FinancialRequestToHostAsync(string UserId, FinancialAdviceOPTModel financialAdviceModel, System.DateTime LocalTransactionDateTime, string PIN, int Requestattempts, bool repeatRequest, string zeroSTAN);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class FleetNetHandlerServicesClient : System.ServiceModel.ClientBase<IFleetNetHandlerServices>, IFleetNetHandlerServices {
        
        public FleetNetHandlerServicesClient() {
        }
        
        public FleetNetHandlerServicesClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public FleetNetHandlerServicesClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public FleetNetHandlerServicesClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public FleetNetHandlerServicesClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public AuthResponse AuthRequestToHost(string UserId, System.DateTime LocalTransactionDateTime, string PIN, int Requestattempts, bool repeatRequest, string zeroStan) {
            return base.Channel.AuthRequestToHost(UserId, LocalTransactionDateTime, PIN, Requestattempts, repeatRequest, zeroStan);
        }
        
        // *************************************************************
        // Below are the full set of supported client methods 
        // List of supported client operation methods existing in WCF Service
        // Each client method is a wrapper to call the full WCF Service
        // Operation method such as AuthRequestToHost
        // BEGIN - list of client operation methods 
        // *************************************************************
        public System.Threading.Tasks.Task<AuthResponse> AuthRequestToHostAsync(string UserId, System.DateTime LocalTransactionDateTime, string PIN, int Requestattempts, bool repeatRequest, string zeroStan) {
            return base.Channel.AuthRequestToHostAsync(UserId, LocalTransactionDateTime, PIN, Requestattempts, repeatRequest, zeroStan);
        }
        
        public FinancialAdviceResponse FinancialAdviceRequestToHost(string UserId, FinancialAdviceOPTModel financialAdviceModel, int Requestattempts, bool repeatRequest, string zeroSTAN) {
            return base.Channel.FinancialAdviceRequestToHost(UserId, financialAdviceModel, Requestattempts, repeatRequest, zeroSTAN);
        }
        
        public System.Threading.Tasks.Task<FinancialAdviceResponse> FinancialAdviceRequestToHostAsync(string UserId, FinancialAdviceOPTModel financialAdviceModel, int Requestattempts, bool repeatRequest, string zeroSTAN) {
            return base.Channel.FinancialAdviceRequestToHostAsync(UserId, financialAdviceModel, Requestattempts, repeatRequest, zeroSTAN);
        }
        
        public AbortResponseStatus ReversallAdviceRequestToHost(string UserId, AbortModel abortModel, int Requestattempts, bool repeatRequest, string zeroSTAN, string reasonCode) {
            return base.Channel.ReversallAdviceRequestToHost(UserId, abortModel, Requestattempts, repeatRequest, zeroSTAN, reasonCode);
        }
        
        public System.Threading.Tasks.Task<AbortResponseStatus> ReversallAdviceRequestToHostAsync(string UserId, AbortModel abortModel, int Requestattempts, bool repeatRequest, string zeroSTAN, string reasonCode) {
            return base.Channel.ReversallAdviceRequestToHostAsync(UserId, abortModel, Requestattempts, repeatRequest, zeroSTAN, reasonCode);
        }
        
        public void HostReconciliation() {
            base.Channel.HostReconciliation();
        }
        
        public System.Threading.Tasks.Task HostReconciliationAsync() {
            return base.Channel.HostReconciliationAsync();
        }
        
        public ConnectionResponse ConnectionTestToHost(System.Guid HostGuid, string track, string amount) {
            return base.Channel.ConnectionTestToHost(HostGuid, track, amount);
        }
        
        public System.Threading.Tasks.Task<ConnectionResponse> ConnectionTestToHostAsync(System.Guid HostGuid, string track, string amount) {
            return base.Channel.ConnectionTestToHostAsync(HostGuid, track, amount);
        }
        
        public FinancialResponse FinancialRequestToHost(string UserId, FinancialAdviceOPTModel financialAdviceModel, System.DateTime LocalTransactionDateTime, string PIN, int Requestattempts, bool repeatRequest, string zeroSTAN) {
            return base.Channel.FinancialRequestToHost(UserId, financialAdviceModel, LocalTransactionDateTime, PIN, Requestattempts, repeatRequest, zeroSTAN);
        }
        
        public System.Threading.Tasks.Task<FinancialResponse> FinancialRequestToHostAsync(string UserId, FinancialAdviceOPTModel financialAdviceModel, System.DateTime LocalTransactionDateTime, string PIN, int Requestattempts, bool repeatRequest, string zeroSTAN) {
            return base.Channel.FinancialRequestToHostAsync(UserId, financialAdviceModel, LocalTransactionDateTime, PIN, Requestattempts, repeatRequest, zeroSTAN);
        }
        // *************************************************************
        // END - list of client operation methods 
        // *************************************************************
    }
    #endregion
}
