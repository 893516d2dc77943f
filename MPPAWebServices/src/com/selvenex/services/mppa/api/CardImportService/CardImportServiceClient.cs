namespace com.selvenex.services.mppa.api.CardImportService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class CardImportServiceClient : System.ServiceModel.ClientBase<ICardImportService>, ICardImportService {
        
        public CardImportServiceClient() {
        }
        
        public CardImportServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public CardImportServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CardImportServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CardImportServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool UpdateCardImportFileWatchers() {
            return base.Channel.UpdateCardImportFileWatchers();
        }
        
        public System.Threading.Tasks.Task<bool> UpdateCardImportFileWatchersAsync() {
            return base.Channel.UpdateCardImportFileWatchersAsync();
        }
        
        public bool checkIfRunning() {
            return base.Channel.checkIfRunning();
        }
        
        public System.Threading.Tasks.Task<bool> checkIfRunningAsync() {
            return base.Channel.checkIfRunningAsync();
        }
        
        public bool UpdateAssignUserTimers() {
            return base.Channel.UpdateAssignUserTimers();
        }
        
        public System.Threading.Tasks.Task<bool> UpdateAssignUserTimersAsync() {
            return base.Channel.UpdateAssignUserTimersAsync();
        }
    }
}
