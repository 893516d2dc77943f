namespace com.selvenex.services.mppa.api.CardImportService {
    using System.Threading.Tasks;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CardImportService.ICardImportService")]
    public interface ICardImportService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardImportService/UpdateCardImportFileWatchers", ReplyAction="http://tempuri.org/ICardImportService/UpdateCardImportFileWatchersResponse")]
        bool UpdateCardImportFileWatchers();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardImportService/UpdateCardImportFileWatchers", ReplyAction="http://tempuri.org/ICardImportService/UpdateCardImportFileWatchersResponse")]
        System.Threading.Tasks.Task<bool> UpdateCardImportFileWatchersAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardImportService/checkIfRunning", ReplyAction="http://tempuri.org/ICardImportService/checkIfRunningResponse")]
        bool checkIfRunning();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardImportService/checkIfRunning", ReplyAction="http://tempuri.org/ICardImportService/checkIfRunningResponse")]
        System.Threading.Tasks.Task<bool> checkIfRunningAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardImportService/UpdateAssignUserTimers", ReplyAction="http://tempuri.org/ICardImportService/UpdateAssignUserTimersResponse")]
        bool UpdateAssignUserTimers();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardImportService/UpdateAssignUserTimers", ReplyAction="http://tempuri.org/ICardImportService/UpdateAssignUserTimersResponse")]
        System.Threading.Tasks.Task<bool> UpdateAssignUserTimersAsync();
    }
}
