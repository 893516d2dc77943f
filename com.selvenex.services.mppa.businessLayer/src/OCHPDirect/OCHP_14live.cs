namespace com.selvenex.services.mppa.businessLayer.Models.OCHPDirect {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Name="OCHP_1.4-live", Namespace="http://ochp.eu/1.4", ConfigurationName="OCHPDirect.OCHP_14live")]
    public interface OCHP_14live {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/UpdateStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        UpdateStatusResponse UpdateStatus(UpdateStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/UpdateStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateStatusResponse> UpdateStatusAsync(UpdateStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        GetStatusResponse GetStatus(GetStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<GetStatusResponse> GetStatusAsync(GetStatusRequest request);
    }
}
